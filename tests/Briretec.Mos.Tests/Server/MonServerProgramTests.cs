using System;
using System.IO;
using System.Linq;
using System.Net;
using Briretec.Mos.Server;
using Xunit;

namespace Briretec.Mos.Tests.Server
{
    /// <summary>
    /// The server as its program starts it: on an empty folder it makes its uid, data and
    /// certificate and serves the API over HTTPS to the administrator; a second start reads the
    /// data back.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonServerProgramTests
    {
        [Fact]
        public void FirstStartServesTheApiToTheAdministrator()
        {
            using (var folder = new MonServerFolder())
            {
                folder.Start();

                Assert.Equal(HttpStatusCode.OK, folder.PostTest("admin", ""));
                Assert.True(File.Exists(folder.DataFilePath));
                Assert.NotEqual(Guid.Empty, ReadServerUid(folder));
            }
        }

        [Fact]
        public void WrongPasswordOrUnknownUserIsRefused()
        {
            using (var folder = new MonServerFolder())
            {
                folder.Start();

                Assert.Equal(HttpStatusCode.Forbidden, folder.PostTest("admin", "wrong"));
                Assert.Equal(HttpStatusCode.Forbidden, folder.PostTest("nobody", ""));
            }
        }

        [Fact]
        public void SecondStartFindsTheDataOfTheFirst()
        {
            using (var folder = new MonServerFolder())
            {
                folder.Start();
                var uid = ReadServerUid(folder);
                var admin = folder.ReadAdmin();
                folder.Stop();

                folder.Start();

                Assert.Equal(HttpStatusCode.OK, folder.PostTest("admin", ""));
                Assert.Equal(uid, ReadServerUid(folder));
                // Default data made again would give the administrator a new salt.
                Assert.Equal(admin["Salt"], folder.ReadAdmin()["Salt"]);
            }
        }

        [Fact]
        public void AFailedStartLeavesTheNextStartFree()
        {
            var folder = Directory.CreateTempSubdirectory("mos-server-").FullName;
            try
            {
                using (var server = new MonServer())
                {
                    // Without server.ini each start fails for that reason, the second one too.
                    Assert.Throws<InvalidOperationException>(() => server.Start(folder));
                    Assert.Contains("server.ini", Assert.Throws<InvalidOperationException>(() => server.Start(folder)).Message);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static Guid ReadServerUid(MonServerFolder folder)
        {
            var line = File.ReadAllLines(folder.IniPath).Single(l => l.StartsWith("serverUid="));
            return Guid.Parse(line.Substring("serverUid=".Length));
        }
    }
}
