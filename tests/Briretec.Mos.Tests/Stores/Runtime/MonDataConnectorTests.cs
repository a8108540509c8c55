using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Client;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Tests.Client;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Influx2Server;
using Npgsql;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// Data connector channels of a started server, set up by a client: a PostgreSQL channel and an
    /// ODBC channel (the DSN MosPostgres of .ci/servers) with a custom query and a time-stamped data
    /// set over a table the test fills, a REST channel against an endpoint the test serves on
    /// 127.0.0.1, and an Influx 2.x channel against the InfluxDB 2 stand-in of stubs/Influx2Server.
    /// readvalue gives the tags their values, and a new row, answer or point reaches them.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonDataConnectorTests : MonClientServerTests
    {
        [Fact]
        public void PostgresChannelFeedsTagsFromACustomQueryAndATimeStampedDataSet()
        {
            ReadTableThroughChannel<MonPostgresChannel, MonPostgresCustomSql, MonPostgresTimeStampedSql>(MonConnectorType.Postgres, channel =>
            {
                MonTestContext.Set(channel, nameof(MonPostgresChannel.Host), "127.0.0.1");
                MonTestContext.Set(channel, nameof(MonPostgresChannel.Port), 5432);
                MonTestContext.Set(channel, nameof(MonPostgresChannel.Database), "postgres");
                MonTestContext.Set(channel, nameof(MonPostgresChannel.Username), "mos");
                MonTestContext.Set(channel, nameof(MonPostgresChannel.Password), "mos");
            });
        }

        [Fact]
        public void PostgresDataSetSortedDescendingFeedsATagTheNewestRow()
        {
            var table = "dc_readings_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Execute($"CREATE TABLE public.{table} (sample_timestamp timestamp NOT NULL, value double precision); " +
                $"INSERT INTO public.{table} VALUES ('2024-01-01 10:00:00', 1.25), ('2024-01-01 10:00:01', 42.75)");
            try
            {
                WithClient(client =>
                {
                    var channel = MonClientSteps.CreateDevice<MonPostgresChannel>(client, "Channel");
                    MonTestContext.Set(channel, nameof(MonPostgresChannel.Host), "127.0.0.1");
                    MonTestContext.Set(channel, nameof(MonPostgresChannel.Port), 5432);
                    MonTestContext.Set(channel, nameof(MonPostgresChannel.Database), "postgres");
                    MonTestContext.Set(channel, nameof(MonPostgresChannel.Username), "mos");
                    MonTestContext.Set(channel, nameof(MonPostgresChannel.Password), "mos");
                    var dataSet = MonClientSteps.CreateSubDevice<MonPostgresTimeStampedSql>(channel, "Readings");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.Schema), "public");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.TableName), table);
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.SortOrder), MonSortOrder.Descending);
                    var newest = CreateTag(client, "T1", dataSet, MonConnectorType.Postgres, "v=\"value\"@Double");
                    Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                    WaitForValues(client, 42.75, newest);
                });
            }
            finally
            {
                Execute($"DROP TABLE public.{table}");
            }
        }

        [Fact]
        public void OdbcChannelFeedsTagsFromACustomQueryAndATimeStampedDataSet()
        {
            ReadTableThroughChannel<MonOdbcChannel, MonOdbcCustomSql, MonOdbcTimeStampedSql>(MonConnectorType.Odbc, channel =>
            {
                MonTestContext.Set(channel, nameof(MonOdbcChannel.ConnectionString), "DSN=MosPostgres;UID=mos;PWD=mos");
                // PostgreSQL limits rows after ORDER BY and quotes names in double quotes.
                MonTestContext.Set(channel, nameof(MonOdbcChannel.LimitClauseFormat), "limit {0}");
                MonTestContext.Set(channel, nameof(MonOdbcChannel.LimitClauseLocation), MonLimitLocation.AfterOrderBy);
                MonTestContext.Set(channel, nameof(MonOdbcChannel.StartIdentQuote), "\"");
                MonTestContext.Set(channel, nameof(MonOdbcChannel.EndIdentQuote), "\"");
            });
        }

        [Fact]
        public void RestChannelFeedsATagFromTheJsonOfAnEndpoint()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var answer = "{\"value\": 42.75}";
            // Each request gets the answer of the moment.
            using var listener = Serve(port, request => request.Url.AbsolutePath == "/data" ? answer : "{}");

            WithClient(client =>
            {
                var channel = MonClientSteps.CreateDevice<MonRestChannel>(client, "Channel");
                MonTestContext.Set(channel, nameof(MonRestChannel.Host), "127.0.0.1");
                MonTestContext.Set(channel, nameof(MonRestChannel.Port), port);
                var request = MonClientSteps.CreateSubDevice<MonRestRequester>(channel, "Data");
                MonTestContext.Set(request, nameof(MonRestRequester.Endpoint), "/data");
                var tag = CreateTag(client, "T1", request, MonConnectorType.Rest, "jpath=\"$.value\"@Double");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                WaitForValues(client, 42.75, tag);
                answer = "{\"value\": 7.5}";
                WaitForValues(client, 7.5, tag);
            });
        }

        [Fact]
        public async Task Influx2XChannelFeedsTagsFromPointsAndWritesOne()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var influx = new HttpServer();
            using var stop = new CancellationTokenSource();
            var running = influx.RunAsync(port, stop.Token);
            using var http = new HttpClient();
            void Write(string lines) => http.PostAsync($"http://127.0.0.1:{port}/api/v2/write?bucket=mos&precision=ms", new StringContent(lines)).Result.EnsureSuccessStatusCode();
            try
            {
                Write("readings value=1.25,level=3 1704103200000\nreadings value=42.75,level=4.5 1704103201000");
                WithClient(client =>
                {
                    var channel = MonClientSteps.CreateDevice<MonInflux2XChannel>(client, "Channel");
                    MonTestContext.Set(channel, nameof(MonInflux2XChannel.Host), "127.0.0.1");
                    MonTestContext.Set(channel, nameof(MonInflux2XChannel.Port), port);
                    var query = MonClientSteps.CreateSubDevice<MonInflux2XCustomSql>(channel, "Newest");
                    MonTestContext.Set(query, nameof(IMonCustomSqlRequester.Template),
                        MonInflux2XCustomSql.GenerateDefaultQueryTemplate("from(bucket: \"mos\") |> range(start: 0) |> filter(fn: (r) => r._measurement == \"readings\")"));
                    var dataSet = MonClientSteps.CreateSubDevice<MonInflux2XTimeStampedSql>(channel, "Readings");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.Schema), "mos");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.TableName), "readings");
                    var tags = new[] { "value", "level" }.SelectMany(field => new[] { query, (IMonDeviceBase) dataSet }
                        .Select(device => CreateTag(client, device.ID + field, device, MonConnectorType.Influx2X, $"v=\"{field}, last\"@Double"))).ToArray();
                    Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                    WaitForValues(client, 42.75, tags[0], tags[1]);
                    WaitForValues(client, 4.5, tags[2], tags[3]);
                    Write("readings value=7.5,level=5 1704103202000");
                    WaitForValues(client, 7.5, tags[0], tags[1]);
                    WaitForValues(client, 5.0, tags[2], tags[3]);

                    Assert.True(MonClientSteps.WriteValue(client, Server, tags[1], 9.25).Status.IsGood());
                    Assert.Contains(influx.Points("mos"), x => x.Measurement == "readings" && x.Field == "value" && Equals(x.Value, 9.25));
                });
            }
            finally
            {
                stop.Cancel();
                await running;
            }
        }

        /// <summary>
        /// An endpoint on 127.0.0.1:port that answers each request with the JSON the function gives
        /// for it; the loop ends when the listener does.
        /// </summary>
        internal static HttpListener Serve(int port, Func<HttpListenerRequest, string> answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var exchange = await listener.GetContextAsync();
                    exchange.Response.ContentType = "application/json";
                    exchange.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer(exchange.Request)));
                    exchange.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// A channel with a custom query (the newest value of the table) and a time-stamped data set
        /// (its rows oldest first; the address takes the last one) over a new table of PostgreSQL.
        /// </summary>
        private void ReadTableThroughChannel<TChannel, TQuery, TDataSet>(MonConnectorType connectorType, Action<TChannel> setUp)
            where TChannel : IMonPrimaryDevice where TQuery : IMonCustomSqlRequester where TDataSet : IMonTimeStampedSql
        {
            var table = "dc_readings_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Execute($"CREATE TABLE public.{table} (sample_timestamp timestamp NOT NULL, value double precision); " +
                $"INSERT INTO public.{table} VALUES ('2024-01-01 10:00:00', 1.25), ('2024-01-01 10:00:01', 42.75)");
            try
            {
                WithClient(client =>
                {
                    var channel = MonClientSteps.CreateDevice<TChannel>(client, "Channel");
                    setUp(channel);
                    var query = MonClientSteps.CreateSubDevice<TQuery>(channel, "Newest");
                    MonTestContext.Set(query, nameof(IMonCustomSqlRequester.Template),
                        MonPostgresCustomSql.GenerateDefaultQueryTemplate($"select value from public.{table} order by sample_timestamp desc limit 1"));
                    var dataSet = MonClientSteps.CreateSubDevice<TDataSet>(channel, "Readings");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.Schema), "public");
                    MonTestContext.Set(dataSet, nameof(IMonTimeStampedSql.TableName), table);
                    var newest = CreateTag(client, "T1", query, connectorType, "v=\"value\"@Double");
                    var last = CreateTag(client, "T2", dataSet, connectorType, "v=\"value, last\"@Double");
                    Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                    WaitForValues(client, 42.75, newest, last);
                    Execute($"INSERT INTO public.{table} VALUES ('2024-01-01 10:00:02', 7.5)");
                    WaitForValues(client, 7.5, newest, last);
                });
            }
            finally
            {
                Execute($"DROP TABLE public.{table}");
            }
        }

        private static void Execute(string sql)
        {
            using var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=mos;Password=mos;Database=postgres");
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }

        private void WithClient(Action<MonClient> test)
        {
            var client = MonClientSteps.CreateClient(Server);
            try
            {
                client.Connect();
                test(client);
            }
            finally
            {
                client.Dispose();
            }
        }

        private static MonTag CreateTag(MonClient client, string id, IMonDeviceBase device, MonConnectorType connectorType, string address)
        {
            var tag = MonClientSteps.CreateTag(client, id, device, MonConnectorAddressParser.Get(connectorType).Parse(address, MonPrototypeSettings.Deep));
            MonTestContext.Set(tag, nameof(MonTag.UpdateRate), 200u);
            return tag;
        }

        /// <summary>
        /// Reads the tags with readvalue until each has the value with a Good status.
        /// </summary>
        private void WaitForValues(MonClient client, double expected, params MonTag[] tags)
        {
            foreach (var tag in tags)
                MonClientSteps.WaitForValue(client, Server, tag, x => x.Status.IsGood() && Equals(x.ActualValue, expected));
        }
    }
}
