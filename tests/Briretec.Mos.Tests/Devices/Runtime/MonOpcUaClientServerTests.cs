using System;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// The OPC UA client device of a server against the OPC UA server of the same server.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonOpcUaClientServerTests : MonClientServerTests
    {
        [Fact]
        public void ATagServedOverOpcUaIsReadAndWrittenByTheOpcUaClientDevice()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // 400001 is holding register 1.
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var plc = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                var level = MonClientSteps.CreateTag(client, "Level", plc, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));
                // The default endpoint is the server's own OPC UA server, which serves the tag as Tags.Level.
                var opcUa = MonClientSteps.CreateDevice<MonOpcUaClientPrimaryDevice>(client, "Self");
                var copy = MonClientSteps.CreateTag(client, "Copy", opcUa, new MonOpcUaClientDataAddressParser().Parse("ns=2;s=Tags.Level@WORD", MonPrototypeSettings.Lite));

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                // Until the first notification the device gives the address type's default value.
                MonClientSteps.WaitForValue(client, Server, copy, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 11);
                Assert.True(MonClientSteps.WriteValue(client, Server, copy, (ushort)33).Status.IsGood());
                MonClientSteps.WaitForValue(client, Server, level, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 33);
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }
    }
}
