using System;
using System.Linq;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Briretec.Mos.Tests.Core
{
    /// <summary>
    /// A client records its changes as transaction descriptors and sends them with its update
    /// request; the server replays them on its own context and saves what they changed.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonTransactionReplayTests
    {
        [Fact]
        public void ClientChangesReplayOnTheServer()
        {
            var serverUid = Guid.NewGuid();
            var server = MonTestContext.CreateDefault(serverUid);
            var data = MonTestContext.ToSlots(MonJsonDataComposer.Server.DecomposeAll(server));
            var client = MonTestContext.Load(Guid.NewGuid(), serverUid, data);

            MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("T1"));
            var clientTag = client.TagManager.Tags.Single();
            MonTestContext.Set(clientTag, nameof(MonTag.Comment), "boiler");

            var request = new MonUpdateDataRequest(client.ChangeTracker.UndoStack.Reverse().Select(x => x.Descriptor).ToArray());
            var json = JsonConvert.SerializeObject(request, MonJsonUtils.CreateDefaultSettings());
            foreach (var descriptor in JsonConvert.DeserializeObject<MonUpdateDataRequest>(json, MonJsonUtils.CreateDefaultSettings()).Descriptors)
                MonMosUtils.ExecuteTransaction(server, descriptor, null);
            server.ChangeTracker.CommitChanges();

            var tag = Assert.Single(server.TagManager.Tags);
            Assert.Equal(clientTag.Stamp, tag.Stamp);
            Assert.Equal("boiler", tag.Comment);
            Assert.Equal("boiler", (string)server.Saved[tag.Stamp]["Comment"]);
            Assert.True(server.Saved.ContainsKey(server.TagManager.Stamp));
        }
    }
}
