using System.IO;
using System.Linq;
using System.Net;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Xunit;

namespace Briretec.Mos.Tests.Server
{
    /// <summary>
    /// The reset tool, run in the server's folder: a "y" gives the administrator the default
    /// password again, any other answer changes nothing.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonResetAdminPasswordTests
    {
        [Fact]
        public void YesResetsTheChangedPassword()
        {
            using (var folder = StoppedServerWithChangedPassword())
            {
                folder.Start();
                Assert.Equal(HttpStatusCode.Forbidden, folder.PostTest("admin", ""));
                Assert.Equal(HttpStatusCode.OK, folder.PostTest("admin", "secret"));
                folder.Stop();

                var output = folder.RunResetTool("y\n\n");

                Assert.Contains("The administrator's password has been successfully reset.", output);
                folder.Start();
                Assert.Equal(HttpStatusCode.OK, folder.PostTest("admin", ""));
                Assert.Equal(HttpStatusCode.Forbidden, folder.PostTest("admin", "secret"));
            }
        }

        [Theory]
        [InlineData("n\n")]
        [InlineData("")]
        public void OtherAnswerChangesNothing(string input)
        {
            using (var folder = StoppedServerWithChangedPassword())
            {
                var before = folder.ReadAdmin();

                folder.RunResetTool(input);

                var after = folder.ReadAdmin();
                Assert.Equal(before["PasswordHash"], after["PasswordHash"]);
                Assert.Equal(before["Salt"], after["Salt"]);
            }
        }

        [Fact]
        public void RunningServerKeepsItsPassword()
        {
            using (var folder = StoppedServerWithChangedPassword())
            {
                var before = folder.ReadAdmin();
                folder.Start();

                var output = folder.RunResetTool("y\n\n");

                Assert.Contains("The server is running.", output);
                folder.Stop();
                Assert.Equal(before["PasswordHash"], folder.ReadAdmin()["PasswordHash"]);
            }
        }

        [Fact]
        public void MissingDataFileIsNamedWithItsFullPath()
        {
            using (var folder = new MonServerFolder())
            {
                var output = folder.RunResetTool("y\n\n");

                Assert.Contains("The file does not exist (" + folder.DataFilePath + ").", output);
                Assert.False(File.Exists(folder.DataFilePath));
            }
        }

        private static MonServerFolder StoppedServerWithChangedPassword()
        {
            var folder = new MonServerFolder();
            try
            {
                folder.Start();
                var admin = MonClientSteps.CreateClient(folder);
                admin.Connect();
                MonTestContext.Call(admin.SecurityManager.Users.Single(), nameof(MonUser.SetPassword), "secret");
                // Sent as Synchronize sends it; its following read of the change log would need the new password.
                var request = new MonUpdateDataRequest(admin.ChangeTracker.UndoStack.Select(x => x.Descriptor).ToArray());
                Assert.Equal(MonUpdateDataResult.Ok, MonClientSteps.CreateProxy(admin, folder).UpdateData(request, null).Result);
                admin.Dispose();
                folder.Stop();
                return folder;
            }
            catch
            {
                folder.Dispose();
                throw;
            }
        }
    }
}
