using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using S7Plc;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// The S7 driver (ISO-on-TCP) against the stand-in PLC of stubs/S7Plc, run in this process on
    /// 127.0.0.1.
    /// </summary>
    public class MonS7DriverTests
    {
        private const int AREA_DB = 0x84;

        [Fact]
        public async Task TheDeviceReadsAWordOfADataBlock()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var memory = new PlcMemory(8192);
            memory.AddDataBlock(1, 64);
            // The PLC keeps words with the high byte first.
            memory.Write(AREA_DB, 1, 4, new byte[] { 0x12, 0x34 });
            using var stop = new CancellationTokenSource();
            var running = new S7Server(memory).RunAsync(new IPEndPoint(IPAddress.Loopback, port), stop.Token);
            try
            {
                var address = new MonS7DataAddressParser().Parse("DB1,W4", MonPrototypeSettings.Lite);
                using var run = new MonDeviceRuntimeRun(context =>
                {
                    var device = context.DeviceManager.CreateDevice<MonS7EthernetDevice>(new MonTextId("PLC"));
                    device.Host = "127.0.0.1";
                    device.Port = port;
                    device.Rack = 0;
                    device.Slot = 2;
                    device.ConnectionType = MonS7ConnectionType.PG;
                    return device;
                }, address);

                Assert.Equal((ushort) 0x1234, run.WaitForGoodValue());
            }
            finally
            {
                stop.Cancel();
                await running;
            }
        }

        [Fact]
        public async Task AnAddressPastTheEndOfTheBlockIsOutOfRange()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var memory = new PlcMemory(8192);
            memory.AddDataBlock(1, 64);
            using var stop = new CancellationTokenSource();
            var running = new S7Server(memory).RunAsync(new IPEndPoint(IPAddress.Loopback, port), stop.Token);
            try
            {
                var address = new MonS7DataAddressParser().Parse("DB1,W100", MonPrototypeSettings.Lite);
                using var run = new MonDeviceRuntimeRun(context =>
                {
                    var device = context.DeviceManager.CreateDevice<MonS7EthernetDevice>(new MonTextId("PLC"));
                    device.Host = "127.0.0.1";
                    device.Port = port;
                    device.Slot = 2;
                    return device;
                }, address);

                // The group fails with the PLC's out-of-range answer; the link stays up.
                run.WaitFor(0, s => s.Status.Meaning == MonValueStatus.BadOutOfRange);
            }
            finally
            {
                stop.Cancel();
                await running;
            }
        }
    }
}
