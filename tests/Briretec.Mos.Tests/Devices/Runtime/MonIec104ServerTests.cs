using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Server;
using Iec104Station;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// An IEC 60870-5-104 device configured by a client on a started server, against the stand-in
    /// controlled station of stubs/Iec104Station.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonIec104ServerTests : MonClientServerTests
    {
        [Fact]
        public async Task AConfiguredDeviceReadsAndWritesTheStation()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            using var stop = new CancellationTokenSource();
            var image = new StationImage();
            var station = new Station(image, 1, new ApplicationLayerParameters(), new APCIParameters());
            var running = station.RunAsync(new IPEndPoint(IPAddress.Loopback, port), 0, stop.Token);
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateDevice<MonIEC104PrimaryDevice>(client, "RTU");
                MonTestContext.Set(device, nameof(MonIEC104PrimaryDevice.Port), (ushort)port);
                var parser = new MonIEC60870DataAddressParser();
                var tags = new[] { "M_ME_FV.301.VALUE", "M_SP.101.VALUE", "C_SE_FV.1301.EXECUTE" }
                    .Select((address, i) => MonClientSteps.CreateTag(client, "T" + i, device, parser.Parse(address, MonPrototypeSettings.Lite))).ToArray();

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                // The device connects and interrogates the station after the change is committed.
                Assert.Equal(-3.25f, Convert.ToSingle(MonClientSteps.WaitForValue(client, Server, tags[0], v => v.Status.IsGood()).ActualValue));
                Assert.False(Convert.ToBoolean(MonClientSteps.WaitForValue(client, Server, tags[1], v => v.Status.IsGood()).ActualValue));

                Assert.True(MonClientSteps.WriteValue(client, Server, tags[2], 7.5f).Status.IsGood());
                Assert.Equal(7.5f, ((MeasuredValueShort)image.Find(301)).Value);

                MonTestContext.Set(client.TagManager.Tags.First(), nameof(MonTag.Comment), "feeder");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
            }
            finally
            {
                client.Dispose();
                stop.Cancel();
                await running;
            }
        }

        [Fact]
        public void AMonitorAddressSetByTypeIsNotReadOnRequest()
        {
            var first = MonClientSteps.CreateClient(Server);
            var second = MonClientSteps.CreateClient(Server);
            try
            {
                first.Connect();
                var device = MonClientSteps.CreateDevice<MonIEC104PrimaryDevice>(first, "RTU");
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("T"));
                var tag = first.TagManager.Tags.Single();
                MonTestContext.Set(tag, nameof(MonTag.Device), device);
                MonTestContext.Call(tag, "SetDataAddressPrivate", MonReflectionUtils.GetShortQualifiedName(typeof(MonFloatValueMonitorAddress)));
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);

                second.Connect();
                var address = (IMonCommonMonitorDataAddress)second.TagManager.Tags.Single().DataAddress;
                Assert.Equal(MonIEC60870ReadMode.None, address.ReadMode);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public async Task ReadsGoOnAfterACounterInterrogation()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            using var stop = new CancellationTokenSource();
            var image = new StationImage();
            var station = new Station(image, 1, new ApplicationLayerParameters(), new APCIParameters());
            var running = station.RunAsync(new IPEndPoint(IPAddress.Loopback, port), 0, stop.Token);
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateDevice<MonIEC104PrimaryDevice>(client, "RTU");
                MonTestContext.Set(device, nameof(MonIEC104PrimaryDevice.Port), (ushort)port);
                MonTestContext.Set(device, nameof(MonIEC104PrimaryDevice.EnableReads), true);
                MonTestContext.Set(device, nameof(MonIEC104PrimaryDevice.CIInitialization), MonIEC60870Initialization.ConnectReconnect);
                var parser = new MonIEC60870DataAddressParser();
                var tags = new[] { "M_ME_FV.300.VALUE,Read=1", "M_IT.800.VALUE" }
                    .Select((address, i) => MonClientSteps.CreateTag(client, "T" + i, device, parser.Parse(address, MonPrototypeSettings.Lite))).ToArray();
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                // The counters come with the counter interrogation; the station then changes point
                // 300 without telling, so only a read brings the new value.
                MonClientSteps.WaitForValue(client, Server, tags[1], v => v.Status.IsGood());
                image.Change(DateTime.UtcNow);
                MonClientSteps.WaitForValue(client, Server, tags[0], v => v.Status.IsGood() && Convert.ToSingle(v.ActualValue) == 13f);
            }
            finally
            {
                client.Dispose();
                stop.Cancel();
                await running;
            }
        }
    }
}
