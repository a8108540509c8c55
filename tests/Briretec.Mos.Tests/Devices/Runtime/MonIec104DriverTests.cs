using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Iec104Station;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// The IEC 60870-5-104 driver (controlling station) against the stand-in controlled station of
    /// stubs/Iec104Station, run in this process on 127.0.0.1.
    /// </summary>
    public class MonIec104DriverTests
    {
        [Fact]
        public async Task ACommandReachesItsThreeOctetAddress()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            using var stop = new CancellationTokenSource();
            // The station acts on point n for a command to 1000 + n: 1300 needs two octets of the IOA.
            var station = new Station(new StationImage(), 1, new ApplicationLayerParameters(), new APCIParameters());
            var running = station.RunAsync(new IPEndPoint(IPAddress.Loopback, port), 0, stop.Token);
            try
            {
                var parser = new MonIEC60870DataAddressParser();
                using var run = new MonDeviceRuntimeRun(context =>
                {
                    var device = context.DeviceManager.CreateDevice<MonIEC104PrimaryDevice>(new MonTextId("RTU"));
                    device.Host = "127.0.0.1";
                    device.Port = (ushort) port;
                    device.CommonAddress = 1;
                    device.GIInitialization = MonIEC60870Initialization.ConnectReconnect;
                    return device;
                }, parser.Parse("C_SC.1300.EXECUTE", MonPrototypeSettings.Lite), parser.Parse("M_ME_FV.300.VALUE", MonPrototypeSettings.Lite));

                // No spontaneous changes before the command: the value comes from the
                // interrogation the device sends when it connects.
                Assert.Equal(12.5f, run.WaitForGoodValue(1));
                Assert.True(run.Tag(0).WriteValue(true).Status.IsGood());
                run.WaitFor(1, s => s.Status.IsGood() && (float) s.ActualValue == 1f);
            }
            finally
            {
                stop.Cancel();
                await running;
            }
        }
    }
}
