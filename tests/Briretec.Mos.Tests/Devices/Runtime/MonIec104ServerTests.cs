using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Client;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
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
    public class MonIec104ServerTests
    {
        [Fact]
        public async Task AConfiguredDeviceReadsAndWritesTheStation()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            using var stop = new CancellationTokenSource();
            var image = new StationImage();
            var station = new Station(image, 1, new ApplicationLayerParameters(), new APCIParameters());
            var running = station.RunAsync(new IPEndPoint(IPAddress.Loopback, port), 0, stop.Token);
            using var server = new MonServerFolder();
            server.Start();
            var client = new MonClient { Host = "127.0.0.1", Port = (ushort)server.Port, UserName = "admin", Password = "" };
            try
            {
                client.Connect();
                MonTestContext.Call(client.DeviceManager, "CreateDevice", new MonTextId("RTU"), MonReflectionUtils.GetShortQualifiedName(typeof(MonIEC104PrimaryDevice)));
                var device = (MonIEC104PrimaryDevice)client.DeviceManager.Devices.Single();
                MonTestContext.Set(device, nameof(MonIEC104PrimaryDevice.Port), (ushort)port);
                var parser = new MonIEC60870DataAddressParser();
                var tags = new[] { "M_ME_FV.301.VALUE", "M_SP.101.VALUE", "C_SE_FV.1301.EXECUTE" }.Select((address, i) =>
                {
                    MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("T" + i));
                    var tag = client.TagManager.Tags.Single(t => t.ID.ToString() == "T" + i);
                    MonTestContext.Set(tag, nameof(MonTag.Device), device);
                    SetDataAddress(tag, parser.Parse(address, MonPrototypeSettings.Lite));
                    return tag.GetObjectWeakPath();
                }).ToArray();

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                var connection = new MonConnectionData { Host = client.Host, Port = client.Port, Username = client.UserName, Password = client.Password };
                var values = WaitForGood(tags.Take(2).ToArray(), connection, client);
                Assert.Equal(-3.25f, Convert.ToSingle(values[0].ActualValue));
                Assert.False(Convert.ToBoolean(values[1].ActualValue));

                var written = MonServerProxy.WriteValue(new MonWriteValueRequest(tags[2], 7.5f), connection, client.ClientVersion, client.SocketHandler);
                Assert.True(written.Results.Single().Status.IsGood());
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

        /// <summary>
        /// Sets a tag's data address as a recorded transaction, as a client records one.
        /// </summary>
        private static void SetDataAddress(MonTag tag, IMonDataAddressPrototype prototype)
        {
            var method = typeof(MonTag).GetMethod("SetDataAddressPrivate", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(IMonDataAddressPrototype) });
            var callerInfo = new MonMethodCallerInfo(MonMethodSignature.Generate(method), new object[] { prototype }, method.Name);
            MonMosUtils.ExecuteTransaction(tag.Context, new MonTransactionDescriptor(tag, callerInfo), null);
        }

        /// <summary>
        /// Reads the values until all are good (the device connects and interrogates the station
        /// after the change is committed).
        /// </summary>
        private static MonReadValueResult[] WaitForGood(MonWeakPath[] paths, MonConnectionData connection, MonClient client)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var values = MonServerProxy.ReadValue(new MonReadValueRequest(paths), connection, client.ClientVersion, client.SocketHandler).Values;
                if (values.All(v => v.Status.IsGood()))
                    return values;
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException(string.Join(", ", values.Select(v => v.Status.Meaning)));
                Thread.Sleep(200);
            }
        }
    }
}
