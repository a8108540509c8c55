using System.Linq;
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
    }
}
