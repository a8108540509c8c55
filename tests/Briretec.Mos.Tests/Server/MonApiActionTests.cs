using System;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ServerManagement.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.License;
using Xunit;

namespace Briretec.Mos.Tests.Server
{
    /// <summary>
    /// The API actions that look after a started server, called by the administrator through the
    /// client library.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonApiActionTests : MonClientServerTests
    {
        /// <summary>
        /// uploadlicense refuses a license nobody signed with the product's key; getruntimeinfo of
        /// the server manager still lists no license (the demo mode), and geteventlog tells of the
        /// action.
        /// </summary>
        [Fact]
        public void AMadeUpLicenseIsRefusedAndTheServerStaysInDemoMode()
        {
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();

                var response = client.UploadLicense(new[] { MonLicenseFileTests.MakeLicense("Standard", DateTime.UtcNow.AddYears(1), null) });

                Assert.False(response.IsOk);
                Assert.Contains("signature", Assert.Single(response.Messages));
                var info = Assert.IsType<MonRuntimeServerManagerInfo>(Assert.Single(client.GetRuntimeInfos(client.ServerManager).RuntimeInfos));
                Assert.Empty(info.Licenses);
                var events = client.GetEventLog(MonEventLogRequestMode.Last, DateTime.UtcNow).Events;
                Assert.Contains(events, x => x.Message.StartsWith("The action (uploadlicense) was completed"));
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// A tag made by a client is still there after restart; getconfig then gives the data,
        /// which uploadconfig puts on a second server.
        /// </summary>
        [Fact]
        public void ARestartKeepsTheDataAndTheConfigGoesToASecondServer()
        {
            var first = MonClientSteps.CreateClient(Server);
            var second = MonClientSteps.CreateClient(Server);
            byte[] config;
            try
            {
                first.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);

                first.RestartServer();

                second.Connect();
                Assert.Equal("Boiler", Assert.Single(second.TagManager.Tags).ID.ToString());
                config = second.DownloadConfig().Data;
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
            // One server runs per machine.
            Server.Stop();

            using (var other = new MonServerFolder())
            {
                other.Start();
                var client = MonClientSteps.CreateClient(other);
                try
                {
                    client.Connect();
                    Assert.Empty(client.TagManager.Tags);

                    client.UploadConfig(config);

                    Assert.Equal("Boiler", Assert.Single(client.TagManager.Tags).ID.ToString());
                }
                finally
                {
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// uploadconfig of a file that is no zip tells the client why it failed, and
        /// the server restores its own configuration.
        /// </summary>
        [Fact]
        public void AFileThatIsNoZipIsRefusedWithItsReasonAndTheTagsStay()
        {
            var client = MonClientSteps.CreateClient(Server);
            var check = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                var e = Assert.ThrowsAny<Exception>(() => client.UploadConfig(System.Text.Encoding.ASCII.GetBytes("not a zip")));

                Assert.Contains("could not be unzipped", e.Message);
                check.Connect();
                Assert.Equal("Boiler", Assert.Single(check.TagManager.Tags).ID.ToString());
            }
            finally
            {
                client.Dispose();
                check.Dispose();
            }
        }
    }
}
