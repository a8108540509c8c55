using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Stores.Mongo;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoServer;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// The MongoDB store of a started server against the stand-in MongoDB server of
    /// stubs/MongoServer, run in this process on 127.0.0.1: a client sets up the store and a series
    /// of an expression, and the series' documents are read back from the stand-in.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonMongoStoreTests : MonClientServerTests
    {
        [Fact]
        public async Task MongoStoreWritesTheSamplesOfAnExpression()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            using var stop = new CancellationTokenSource();
            var running = new WireServer(new Commands()).RunAsync(new IPEndPoint(IPAddress.Loopback, port), stop.Token);
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var store = MonClientSteps.CreateStoreWithSeries<MonMongoStoreProvider>(client, "Mongo");
                MonTestContext.Set(store, nameof(MonMongoStoreProvider.Host), "127.0.0.1");
                MonTestContext.Set(store, nameof(MonMongoStoreProvider.Port), port);
                MonTestContext.Set(store, nameof(MonMongoStoreProvider.Database), "mos");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                // The series' metadata document names it; its data documents hold the samples by
                // second of their period.
                var database = new MongoClient($"mongodb://127.0.0.1:{port}").GetDatabase("mos");
                var deadline = DateTime.UtcNow.AddSeconds(30);
                BsonDocument data = null;
                while (data == null && DateTime.UtcNow < deadline)
                {
                    data = database.GetCollection<BsonDocument>("tsdata").Find(FilterDefinition<BsonDocument>.Empty).ToList()
                        .FirstOrDefault(x => x["vsamples"].AsBsonArray.Contains(42.5));
                    Thread.Sleep(200);
                }
                Assert.NotNull(data);
                var meta = database.GetCollection<BsonDocument>("tsmeta").Find(new BsonDocument("_id", data["tsid"])).Single();
                Assert.Equal("S1", meta["tspath"].AsString);
                var slot = (int) (data["tlast"].ToUniversalTime() - data["tzero"].ToUniversalTime()).TotalSeconds;
                Assert.Equal(42.5, data["vsamples"][slot].AsDouble);
            }
            finally
            {
                client.Dispose();
                stop.Cancel();
                await running;
            }
        }
    }
}
