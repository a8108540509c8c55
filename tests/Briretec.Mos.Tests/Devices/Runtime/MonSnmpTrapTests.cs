using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Briretec.Mos.Client;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// An SNMP trap device of a started server, configured by a client, takes the traps that
    /// Debian's snmptrap sends to its port.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonSnmpTrapTests : IDisposable
    {
        private const string Snmptrap = "/usr/bin/snmptrap";
        private readonly MonServerFolder _server = new MonServerFolder();

        public MonSnmpTrapTests()
        {
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheVarbindsOfATrapReachTheirTags()
        {
            var port = MonDeviceRuntimeRun.FreeUdpPort();
            var connection = new MonConnectionData { Host = "127.0.0.1", Port = (ushort)_server.Port, Username = "admin", Password = "" };
            var client = new MonClient();
            connection.FillClient(client);
            try
            {
                client.Connect();
                MonTestContext.Call(client.DeviceManager, "CreateDevice", new MonTextId("Traps"), MonReflectionUtils.GetShortQualifiedName(typeof(MonSnmpTrapDevice)));
                var device = client.DeviceManager.Devices.Single();
                MonTestContext.Set(device, nameof(MonSnmpTrapDevice.Port), port);
                var tags = new MonTag[2];
                for (var i = 0; i < tags.Length; i++)
                {
                    MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("T" + i));
                    tags[i] = client.TagManager.Tags.Single(x => x.ID.ToString() == "T" + i);
                    MonTestContext.Set(tags[i], nameof(MonTag.Device), device);
                    SetDataAddress(tags[i], new MonSnmpTrapDataAddressParser().Parse($"TrapV2:1.3.6.1.4.1.99999.0.1[{i}]", MonPrototypeSettings.Lite));
                }
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                // The device listens once its loop has connected, so the trap is sent until it lands.
                var request = new MonReadValueRequest(tags.Select(x => x.GetObjectWeakPath()).ToArray());
                MonReadValueResult[] values = null;
                var watch = Stopwatch.StartNew();
                while (watch.Elapsed < TimeSpan.FromSeconds(20) && (values == null || values.Any(x => !x.Status.IsGood())))
                {
                    var trap = MonDeviceRuntimeRun.StartProgram(Snmptrap, "-v", "2c", "-c", "public", $"127.0.0.1:{port}", "",
                        "1.3.6.1.4.1.99999.0.1", "1.3.6.1.4.1.99999.1", "i", "42", "1.3.6.1.4.1.99999.2", "i", "7");
                    Assert.True(trap != null, "Debian's snmptrap is not installed (apt-get install snmp).");
                    trap.WaitForExit(5000);
                    Thread.Sleep(500);
                    values = MonServerProxy.ReadValue(request, connection, client.ClientVersion, client.SocketHandler).Values;
                }

                Assert.All(values, x => Assert.True(x.Status.IsGood(), x.Status.Meaning.ToString()));
                Assert.Equal(new long[] { 42, 7 }, values.Select(x => Convert.ToInt64(x.ActualValue)));
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// The tag's caller-access SetDataAddressPrivate(prototype), recorded as a client records it.
        /// </summary>
        private static void SetDataAddress(MonTag tag, IMonDataAddressPrototype address)
        {
            var method = typeof(MonTag).GetMethod("SetDataAddressPrivate", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(IMonDataAddressPrototype) });
            var call = new MonMethodCallerInfo(MonMethodSignature.Generate(method), new object[] { address }, method.Name);
            MonMosUtils.ExecuteTransaction(tag.Context, new MonTransactionDescriptor(tag, call), null);
        }
    }
}
