using System;
using System.Linq;
using System.Net.Http;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// The InfluxDB 1.x store against the server .ci/run starts on 127.0.0.1:8086 (no
    /// authentication): the store makes its database, writes the series as line protocol and reads
    /// it back with InfluxQL.
    /// </summary>
    public class MonInfluxStoreTests
    {
        [Fact]
        public void LineWithoutTagsStartsWithTheMeasurementAndThenTheField()
        {
            var element = new MonLineProtocolMessageElement(new MonInfluxLpTag[0], null,
                new[] { new MonInfluxLpVariable(DateTime.UtcNow, "value", new MonInfluxLpDouble(1.5)) });

            Assert.StartsWith("readings value=", element.ToMessage("readings").ToString());
        }

        [Fact]
        public void InfluxStoreWritesTheSeriesAndReadsItBack()
        {
            var database = "mos_influx_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var runtime = MonStoreTestRuntime.Start<MonInfluxStoreProvider>(store =>
            {
                store.Host = "127.0.0.1";
                store.Port = 8086;
                store.Database = database;
                store.ReplicationFactor = 1;
                store.AddTimeSeriesPathTag = true;
            });
            var t0 = MonStoreTestRuntime.Now().AddSeconds(-10);

            runtime.Sample((t0, 4.0), (t0.AddSeconds(1), 5.5), (t0.AddSeconds(2), 6.0));
            runtime.WaitForWrites(3, TimeSpan.FromSeconds(30));

            // The points are in the measurement, tagged with the series path (the tag's first,
            // bad state may be there too, taken when the series started).
            using (var http = new HttpClient())
            {
                var from = new DateTimeOffset(t0).ToUnixTimeMilliseconds();
                var reply = http.GetStringAsync($"http://127.0.0.1:8086/query?db={database}&q=" +
                                                Uri.EscapeDataString($"SELECT v, s, tspath FROM tssamples WHERE time >= {from}ms AND time <= {from + 2000}ms")).Result;
                var rows = JObject.Parse(reply)["results"][0]["series"][0]["values"];
                Assert.Equal(new[] { 4.0, 5.5, 6.0 }, rows.Select(x => (double) x[1]));
                Assert.All(rows, x => Assert.EndsWith("S1", (string) x[3]));
            }

            var history = runtime.ReadHistory(t0.AddSeconds(-1), t0.AddSeconds(5));
            Assert.Equal(new[] { 4.0, 5.5, 6.0 }, history.Select(x => Convert.ToDouble(x.Value)));
            Assert.Equal(new[] { t0, t0.AddSeconds(1), t0.AddSeconds(2) }, history.Select(x => x.SourceTimestamp));
        }
    }
}
