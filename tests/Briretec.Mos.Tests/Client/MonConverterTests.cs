using System;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// Value converters on the tags of a Modbus device: readvalue gives the raw register value
    /// as the tag's source value and the converted one as its value.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonConverterTests : MonClientServerTests
    {
        [Fact]
        public void ConvertersTurnTheRawValueOfTheDeviceIntoTheTagValue()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // 400001 is holding register 1.
            var slave = MonModbusTcpDriverTests.StartSlave(port, "0", "125", "50", "1");
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                var parser = new MonModbusDataAddressParser();
                var tags = new[] { ("400001", "DIV 10"), ("400002", "LIN (100;0;20;4)"), ("400003.0", "NOT") };
                var created = Array.ConvertAll(tags, t =>
                {
                    var tag = MonClientSteps.CreateTag(client, "T" + t.Item1.Replace(".", "_"), device, parser.Parse(t.Item1, MonPrototypeSettings.Lite));
                    MonTestContext.Call(tag, "SetValueConverterPrivate", MonValueConverterParser.Parse(t.Item2, MonPrototypeSettings.Lite));
                    return tag;
                });

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                var divided = MonClientSteps.WaitForValue(client, Server, created[0], v => v.Status.IsGood());
                // The tag has no data type of its own: it takes the converter's double, not the register's WORD.
                Assert.Equal(125L, Convert.ToInt64(divided.SourceValue));
                Assert.Equal(12.5, Convert.ToDouble(divided.ActualValue));
                Assert.True(MonClientSteps.WriteValue(client, Server, created[0], 7.5).Status.IsGood());
                MonClientSteps.WaitForValue(client, Server, created[0], v => Convert.ToInt64(v.SourceValue) == 75 && Convert.ToDouble(v.ActualValue) == 7.5);
                var scaled = MonClientSteps.WaitForValue(client, Server, created[1], v => v.Status.IsGood());
                Assert.Equal(50L, Convert.ToInt64(scaled.SourceValue));
                Assert.Equal(12.0, Convert.ToDouble(scaled.ActualValue));
                var inverted = MonClientSteps.WaitForValue(client, Server, created[2], v => v.Status.IsGood());
                Assert.Equal(true, inverted.SourceValue);
                Assert.Equal(false, inverted.ActualValue);
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }
    }
}
