using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Briretec.Mos.Client;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// Modbus devices configured by a client on a started server: a TCP device in slave mode that
    /// a pymodbus client reads and writes, and a serial RTU master against a pymodbus serial server
    /// at the other end of a pty pair made by Debian's socat.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonModbusServerTests : MonClientServerTests
    {
        /// <summary>
        /// A pymodbus client of the slave on 127.0.0.1:port: once holding register 1 holds the
        /// expected value, it writes the new one there; the exit code tells whether it did.
        /// </summary>
        internal const string Master = @"
import sys, time
from pymodbus.client import ModbusTcpClient
client = ModbusTcpClient('127.0.0.1', int(sys.argv[1]))
for i in range(100):
    if client.connect():
        read = client.read_holding_registers(1, 1, slave=1)
        if not read.isError() and read.registers[0] == int(sys.argv[2]):
            sys.exit(1 if client.write_register(1, int(sys.argv[3]), slave=1).isError() else 0)
    time.sleep(0.2)
sys.exit(2)
";

        [Fact]
        public void ASlaveServesATagToAMasterAndTakesItsWrite()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            RunWithTag<MonModbusTcpDevice>(device =>
            {
                MonTestContext.Set(device, nameof(MonModbusTcpDevice.OperationMode), MonModbusOperationMode.Slave);
                MonTestContext.Set(device, nameof(MonModbusTcpDevice.Port), port);
            }, (client, tag) =>
            {
                // The tag is good once the slave listens.
                MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood());
                Assert.True(MonClientSteps.WriteValue(client, Server, tag, (ushort)1234).Status.IsGood());
                var master = MonDeviceRuntimeRun.StartProgram(MonModbusTcpDriverTests.Python, "-c", Master, port.ToString(), "1234", "4321");
                try
                {
                    Assert.True(master.WaitForExit(30000));
                    Assert.Equal(0, master.ExitCode);
                }
                finally
                {
                    MonDeviceRuntimeRun.Stop(master);
                }
                MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 4321);
            });
        }

        [Fact]
        public void AnRtuMasterReadsAndWritesASerialSlave()
        {
            var folder = Directory.CreateTempSubdirectory("mos-pty-").FullName;
            var pair = MonDeviceRuntimeRun.StartProgram("/usr/bin/socat", $"pty,raw,echo=0,link={folder}/master", $"pty,raw,echo=0,link={folder}/slave");
            Assert.True(pair != null, "Debian's socat is not installed (apt-get install socat).");
            Process slave = null;
            try
            {
                for (var i = 0; i < 100 && !File.Exists(Path.Combine(folder, "slave")); i++)
                    Thread.Sleep(50);
                slave = MonModbusTcpDriverTests.StartSlave(Path.Combine(folder, "slave"), "7", "11");
                RunWithTag<MonModbusSerialDevice>(device => MonTestContext.Set(device, nameof(MonModbusSerialDevice.ComId), Path.Combine(folder, "master")),
                    (client, tag) =>
                    {
                        Assert.Equal(11L, Convert.ToInt64(MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood()).ActualValue));
                        Assert.True(MonClientSteps.WriteValue(client, Server, tag, (ushort)33).Status.IsGood());
                        MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 33);
                    });
            }
            finally
            {
                MonDeviceRuntimeRun.Stop(slave);
                MonDeviceRuntimeRun.Stop(pair);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A device of the type on the started server, set up by the given step, whose tag is
        /// holding register 1 (400001; the device's addressing isn't zero-based).
        /// </summary>
        private void RunWithTag<T>(Action<T> setUp, Action<MonClient, MonTag> test) where T : IMonPrimaryModbusDevice
        {
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateDevice<T>(client, "PLC");
                setUp(device);
                MonTestContext.Set(device, nameof(IMonPrimaryModbusDevice.UseBigEndianByteOrder), true);
                var tag = MonClientSteps.CreateTag(client, "Level", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                test(client, tag);
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
