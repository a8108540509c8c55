using System;
using System.Linq;
using Briretec.Mos.Client;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// The client library against a server started on a temporary folder: it connects with the
    /// administrator's login and loads the server's data, and the changes it makes on its context
    /// reach the server with updatedata.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonClientTests : IDisposable
    {
        private readonly MonServerFolder _server = new MonServerFolder();

        public MonClientTests()
        {
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ConnectingLoadsTheServerData()
        {
            var client = CreateClient("");
            try
            {
                client.Connect();

                Assert.True(client.IsConnected);
                Assert.NotEqual(Guid.Empty, client.GetServerUid());
                Assert.Equal("admin", Assert.Single(client.SecurityManager.Users).ID.ToString());
                Assert.Empty(client.TagManager.Tags);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var client = CreateClient("wrong");
            try
            {
                var error = Assert.Throws<MonMajorErrorException>(() => client.Connect());

                Assert.Equal(MonMajorErrorType.BadCredentials, error.ErrorType);
                Assert.False(client.IsConnected);
                Assert.Null(client.TagManager);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void ChangeSentWithUpdateDataIsLoadedByASecondClient()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                MonTestContext.Set(first.TagManager.Tags.Single(), nameof(MonTag.Comment), "boiler room");

                var response = first.Synchronize();

                Assert.Equal(MonUpdateDataResult.Ok, response.Result);
                second.Connect();
                var tag = Assert.Single(second.TagManager.Tags);
                Assert.Equal("Boiler", tag.ID.ToString());
                Assert.Equal("boiler room", tag.Comment);
                Assert.Equal(first.TagManager.Tags.Single().Stamp, tag.Stamp);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void SynchronizeBringsInTheChangesOfAnotherClient()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                second.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                first.Synchronize();

                second.Synchronize();

                Assert.Equal("Boiler", Assert.Single(second.TagManager.Tags).ID.ToString());
                Assert.Equal(0, second.ChangeTracker.UndoStackCount);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void ATagOfAModbusDeviceIsReadAndWrittenAndKeptWithItsChangelog()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // 400001 is holding register 1.
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                var before = MonClientSteps.CreateProxy(first, _server).GetData().LastRecordId;
                var device = MonClientSteps.CreateDevice<MonModbusTcpDevice>(first, "PLC");
                MonTestContext.Set(device, nameof(MonModbusTcpDevice.Port), port);
                MonTestContext.Set(device, nameof(MonModbusTcpDevice.UseBigEndianByteOrder), true);
                var tag = MonClientSteps.CreateTag(first, "Level", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));

                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
                Assert.Equal(11L, Convert.ToInt64(MonClientSteps.WaitForValue(first, _server, tag, v => v.Status.IsGood()).ActualValue));
                Assert.True(MonClientSteps.WriteValue(first, _server, tag, (ushort)33).Status.IsGood());
                MonClientSteps.WaitForValue(first, _server, tag, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 33);

                _server.Stop();
                Assert.DoesNotContain("Failed to save changelog", _server.ServerOutput);
                _server.Start();
                second.Connect();
                var address = Assert.IsType<MonHoldingRegister>(Assert.Single(second.TagManager.Tags).DataAddress);
                Assert.Equal("400001@WORD", address.GetKnownPrototype(MonPrototypeSettings.Lite).ToString());
                var changes = MonClientSteps.CreateProxy(second, _server).GetChangeLog(
                    new MonGetChangeLogActionRequest(before, second.GetUid(), MonChangeLogRequestMode.Full, null)).ChangeLog;
                Assert.Contains(changes, x => x.CallerInfo is MonMethodCallerInfo m && m.MethodAlias == "SetDataAddressPrivate" && m.Parameters.Single() is IMonDataAddressPrototype);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        private MonClient CreateClient(string password)
        {
            return MonClientSteps.CreateClient(_server, password);
        }
    }
}
