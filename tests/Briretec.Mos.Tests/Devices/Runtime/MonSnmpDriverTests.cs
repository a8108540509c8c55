using System.IO;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// The SNMP request driver against Debian's snmpd on this machine.
    /// </summary>
    public class MonSnmpDriverTests
    {
        private const string Snmpd = "/usr/sbin/snmpd";

        [Fact]
        public void TheDeviceGetsAnOidFromTheAgent()
        {
            var port = MonDeviceRuntimeRun.FreeUdpPort();
            var config = Path.Combine(Path.GetTempPath(), $"mos-snmpd-{port}.conf");
            File.WriteAllLines(config, new[]
            {
                $"agentAddress udp:127.0.0.1:{port}",
                "rocommunity public 127.0.0.1",
                "sysContact mos-test-contact"
            });
            var agent = MonDeviceRuntimeRun.StartProgram(Snmpd, "-f", "-Lo", "-C", "-c", config);
            Assert.True(agent != null, "Debian's snmpd is not installed (apt-get install snmpd).");
            try
            {
                // sysContact.0
                var address = new MonSnmpRequestDataAddressParser().Parse("1.3.6.1.2.1.1.4.0@STRING", MonPrototypeSettings.Lite);
                using var run = new MonDeviceRuntimeRun(context =>
                {
                    var device = context.DeviceManager.CreateDevice<MonSnmpRequestDevice>(new MonTextId("Agent"));
                    device.Host = "127.0.0.1";
                    device.Port = port;
                    device.Community = "public";
                    device.Version = MonSnmpVersion.V2;
                    return device;
                }, address);

                Assert.Equal("mos-test-contact", run.WaitForGoodValue());
            }
            finally
            {
                MonDeviceRuntimeRun.Stop(agent);
                File.Delete(config);
            }
        }
    }
}
