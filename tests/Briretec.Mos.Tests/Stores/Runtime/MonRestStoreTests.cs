using System;
using System.Collections.Concurrent;
using System.IO;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Stores.Rest;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// The REST store of a started server, set up by a client with a series of an expression,
    /// against an endpoint the test serves on 127.0.0.1.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonRestStoreTests : MonClientServerTests
    {
        [Fact]
        public void RestStorePostsTheSamplesOfAnExpression()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var requests = new BlockingCollection<string>();
            // Each request is kept as its method, path and body.
            using var listener = MonDataConnectorTests.Serve(port, request =>
            {
                requests.Add($"{request.HttpMethod} {request.Url.PathAndQuery} {new StreamReader(request.InputStream).ReadToEnd()}");
                return "{}";
            });
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                var store = MonClientSteps.CreateStoreWithSeries<MonRestStoreProvider>(client, "Rest");
                MonTestContext.Set(store, nameof(MonRestStoreProvider.Url), $"http://127.0.0.1:{port}/write?db=mos");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                // The default message script makes a line of each sample: series, value, status, time in ms.
                Assert.True(requests.TryTake(out var request, TimeSpan.FromSeconds(30)), "No request in time");
                Assert.Matches(@"^POST /write\?db=mos rest_measures,ts_path=S1 value=42\.50000,status=0 \d{13}(\n|$)", request);
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
