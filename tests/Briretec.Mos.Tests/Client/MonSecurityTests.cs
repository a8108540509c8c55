using System.Linq;
using System.Net;
using Briretec.Mos.Client;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// Roles and users made by the administrator through the client library, and what the server
    /// lets each user do through the API.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonSecurityTests : MonClientServerTests
    {
        /// <summary>
        /// A role that may connect and read the values of tags, and nothing more: its user reads a
        /// tag of a Modbus device but may not write it, change the data, get the configuration or
        /// restart the server; a disabled user of the same role may not even connect.
        /// </summary>
        [Fact]
        public void AUserWhoseRoleMayReadTagsChangesNothing()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var admin = MonClientSteps.CreateClient(Server);
            var viewer = MonClientSteps.CreateClient(Server, "viewer");
            var disabled = MonClientSteps.CreateClient(Server, "gone");
            try
            {
                admin.Connect();
                var device = MonClientSteps.CreateModbusDevice(admin, "PLC", port);
                var tag = MonClientSteps.CreateTag(admin, "Level", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));
                var role = MonClientSteps.CreateRole(admin, "Viewer");
                MonTestContext.Set(role, nameof(MonRole.TagClientPermissions), MonClientAccessPermissions.ReadValue);
                MonClientSteps.CreateUser(admin, "viewer", role);
                MonTestContext.Set(MonClientSteps.CreateUser(admin, "gone", role), nameof(MonUser.IsEnabled), false);
                Assert.Equal(MonUpdateDataResult.Ok, admin.Synchronize().Result);
                var value = MonClientSteps.WaitForValue(admin, Server, tag, v => v.Status.IsGood()).ActualValue;

                viewer.Connect();
                var connection = MonClientSteps.ConnectionData(viewer);
                var read = MonServerProxy.ReadValue(new MonReadValueRequest(new[] { tag.GetObjectWeakPath() }), connection, viewer.ClientVersion, viewer.SocketHandler);
                Assert.Equal(value, read.Values.Single().ActualValue);
                var write = MonServerProxy.WriteValue(new MonWriteValueRequest(tag.GetObjectWeakPath(), (ushort)33), connection, viewer.ClientVersion, viewer.SocketHandler);
                Assert.Equal(MonValueStatus.Bad_UserAccessDenied, write.Results.Single().Status);
                MonTestContext.Call(viewer.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Other"));
                Assert.Equal(MonUpdateDataResult.Bad, viewer.Synchronize().Result);
                Assert.Equal(MonMajorErrorType.AccessDenied, Assert.Throws<MonMajorErrorException>(() => viewer.DownloadConfig()).ErrorType);
                Assert.Equal(MonMajorErrorType.AccessDenied, Assert.Throws<MonMajorErrorException>(() => viewer.RestartServer()).ErrorType);
                Assert.Equal(MonMajorErrorType.BadCredentials, Assert.Throws<MonMajorErrorException>(() => disabled.Connect()).ErrorType);
            }
            finally
            {
                admin.Dispose();
                viewer.Dispose();
                disabled.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        /// <summary>
        /// A password changed through the API is the one the server takes, also after a restart.
        /// </summary>
        [Fact]
        public void AChangedPasswordReplacesTheOldOne()
        {
            var admin = MonClientSteps.CreateClient(Server);
            admin.Connect();
            var user = MonClientSteps.CreateUser(admin, "op", MonClientSteps.CreateRole(admin, "Operators"));
            Assert.Equal(MonUpdateDataResult.Ok, admin.Synchronize().Result);
            MonTestContext.Call(user, nameof(MonUser.SetPassword), "Pw-Pass-2");
            Assert.Equal(MonUpdateDataResult.Ok, admin.Synchronize().Result);
            admin.Dispose();
            for (var run = 0; run < 2; run++)
            {
                Assert.Equal(HttpStatusCode.OK, Server.PostTest("op", "Pw-Pass-2"));
                Assert.Equal(HttpStatusCode.Forbidden, Server.PostTest("op", ""));
                Server.Stop();
                Server.Start();
            }
        }

        /// <summary>
        /// The administrator gives a role the right to write one tag: its user writes that tag and
        /// is refused on another.
        /// </summary>
        [Fact]
        public void ARoleGivenWriteRightsOnOneTagWritesOnlyThatTag()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var admin = MonClientSteps.CreateClient(Server);
            var op = MonClientSteps.CreateClient(Server, "op");
            try
            {
                admin.Connect();
                var device = MonClientSteps.CreateModbusDevice(admin, "PLC", port);
                var parser = new MonModbusDataAddressParser();
                var open = MonClientSteps.CreateTag(admin, "Open", device, parser.Parse("400001", MonPrototypeSettings.Lite));
                var other = MonClientSteps.CreateTag(admin, "Other", device, parser.Parse("400002", MonPrototypeSettings.Lite));
                var role = MonClientSteps.CreateRole(admin, "Operators");
                MonTestContext.Set(role, nameof(MonRole.TagClientPermissions), MonClientAccessPermissions.ReadValue);
                MonClientSteps.CreateUser(admin, "op", role);
                MonTestContext.Call(open, nameof(MonTag.CreatePermission), role);
                MonTestContext.Set(open.LocalPermissions.Single(), nameof(MonLocalClientAccessInfo.Permissions), MonClientAccessPermissions.WriteValue);
                Assert.Equal(MonUpdateDataResult.Ok, admin.Synchronize().Result);
                MonClientSteps.WaitForValue(admin, Server, other, v => v.Status.IsGood());

                op.Connect();
                Assert.True(MonClientSteps.WriteValue(op, Server, open, (ushort)33).Status.IsGood());
                Assert.Equal(MonValueStatus.Bad_UserAccessDenied, MonClientSteps.WriteValue(op, Server, other, (ushort)33).Status);
            }
            finally
            {
                admin.Dispose();
                op.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }
    }
}
