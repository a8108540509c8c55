using System;
using System.Linq;
using System.Net;
using Briretec.Mos.Client;
using Briretec.Mos.Core;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Core.CsvAction;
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
        public void SlowUpdateDataComesBackThroughCheckTaskResult()
        {
            // Importing many tags takes the server longer than its first wait (30 x 20 ms), so it
            // answers 202 and the client polls checktaskresult at the Location given.
            var client = CreateClient("");
            try
            {
                client.Connect();
                var rows = Enumerable.Range(0, 5000).Select(i => MonTagCsvActionTests.Row("", "T" + i, "", "", "1000", "", ""));
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.ImportCsv), MonTagCsvActionTests.Header + string.Concat(rows), new MonTagsCsvImportArgs());

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
            }
            finally
            {
                client.Dispose();
            }

            var unknown = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("checktaskresult?taskUid=" + unknown, "admin", "", out var content));
            Assert.Equal($"Failed to find task (Uid = {unknown})", content);
        }

        private MonClient CreateClient(string password)
        {
            return new MonClient { Host = "127.0.0.1", Port = (ushort)_server.Port, UserName = "admin", Password = password };
        }
    }
}
