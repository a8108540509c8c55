using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Briretec.Mos.Client;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using Briretec.Mos.Tests.Client;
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
    public class MonSnmpTrapTests : MonClientServerTests
    {
        private const string Snmptrap = "/usr/bin/snmptrap";

        [Fact]
        public void TheVarbindsOfATrapReachTheirTags()
        {
            var port = MonDeviceRuntimeRun.FreeUdpPort();
            var connection = MonClientSteps.ConnectionData(Server);
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateDevice<MonSnmpTrapDevice>(client, "Traps");
                MonTestContext.Set(device, nameof(MonSnmpTrapDevice.Port), port);
                var tags = Enumerable.Range(0, 2).Select(i => MonClientSteps.CreateTag(client, "T" + i, device,
                    new MonSnmpTrapDataAddressParser().Parse($"TrapV2:1.3.6.1.4.1.99999.0.1[{i}]", MonPrototypeSettings.Lite))).ToArray();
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
    }
}
