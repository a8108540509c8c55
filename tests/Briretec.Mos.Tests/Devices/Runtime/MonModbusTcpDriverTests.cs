using System.Diagnostics;
using System.Linq;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// The Modbus TCP driver as master against Debian's pymodbus server on this machine.
    /// </summary>
    public class MonModbusTcpDriverTests
    {
        internal const string Python = "/usr/bin/python3";

        /// <summary>
        /// A pymodbus 3.0 TCP server on 127.0.0.1:port, or an RTU server on a serial port (9600 8N1)
        /// given by its path, whose holding registers 0, 1, 2... hold the given values.
        /// </summary>
        private const string Server = @"
import sys, asyncio
from pymodbus.datastore import ModbusSequentialDataBlock, ModbusSlaveContext, ModbusServerContext
from pymodbus.framer.rtu_framer import ModbusRtuFramer
from pymodbus.server import StartAsyncSerialServer, StartAsyncTcpServer
values = [int(v) for v in sys.argv[2:]]
store = ModbusSlaveContext(hr=ModbusSequentialDataBlock(0, values + [0] * 100), zero_mode=True)
context = ModbusServerContext(slaves=store, single=True)
if sys.argv[1].isdigit():
    asyncio.run(StartAsyncTcpServer(context=context, address=('127.0.0.1', int(sys.argv[1]))))
else:
    asyncio.run(StartAsyncSerialServer(context=context, framer=ModbusRtuFramer, port=sys.argv[1], baudrate=9600))
";

        /// <summary>
        /// Starts the pymodbus server of <see cref="Server"/>; stop it with MonDeviceRuntimeRun.Stop.
        /// </summary>
        internal static Process StartSlave(int port, params string[] values) => StartSlave(port.ToString(), values);

        internal static Process StartSlave(string port, params string[] values)
        {
            var server = MonDeviceRuntimeRun.StartProgram(Python, new[] { "-c", Server, port }.Concat(values).ToArray());
            Assert.True(server != null, "Debian's python3-pymodbus is not installed (apt-get install python3-pymodbus).");
            return server;
        }

        [Fact]
        public void AWrittenByteKeepsTheOtherHalfOfItsRegister()
        {
            // The low byte of register 2 (0x10E1) is written; the register is read back whole.
            RunAgainstSlave(run =>
            {
                run.WaitForGoodValue(0);
                Assert.True(run.Tag(0).WriteValue((byte) 0x55).Status.IsGood());
                run.WaitFor(1, s => s.Status.IsGood() && (ushort) s.ActualValue == 0x1055);
            }, "400002@LSB", "400002");
        }

        private static void RunAgainstSlave(System.Action<MonDeviceRuntimeRun> test, params string[] addresses)
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var server = StartSlave(port, "11", "22", "4321");
            try
            {
                var parser = new MonModbusDataAddressParser();
                using var run = new MonDeviceRuntimeRun(context =>
                {
                    var device = context.DeviceManager.CreateDevice<MonModbusTcpDevice>(new MonTextId("PLC"));
                    device.Host = "127.0.0.1";
                    device.Port = port;
                    device.Transport = MonNetworkTransportType.TCP;
                    device.OperationMode = MonModbusOperationMode.Master;
                    device.SlaveId = 1;
                    // Registers with the high byte first, as Modbus sends them.
                    device.UseBigEndianByteOrder = true;
                    return device;
                }, System.Array.ConvertAll(addresses, a => (Briretec.Mos.Core.DataAddress.IMonDataAddressPrototype) parser.Parse(a, MonPrototypeSettings.Lite)));

                test(run);
            }
            finally
            {
                MonDeviceRuntimeRun.Stop(server);
            }
        }
    }
}
