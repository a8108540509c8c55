using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Client;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Npgsql;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// Data connector channels of a started server, set up by a client: a PostgreSQL channel and an
    /// ODBC channel (the DSN MosPostgres of .ci/servers) with a custom query and a time-stamped data
    /// set over a table the test fills, and a REST channel against an endpoint the test serves on
    /// 127.0.0.1. readvalue gives the tags their values, and a new row or answer reaches them.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonDataConnectorTests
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

            RunServer(client =>
            {
                var channel = CreateDevice<MonRestChannel>(client);
                MonTestContext.Set(channel, nameof(MonRestChannel.Host), "127.0.0.1");
                MonTestContext.Set(channel, nameof(MonRestChannel.Port), port);
                var request = CreateSubDevice<MonRestRequester>(channel, "Data");
                MonTestContext.Set(request, nameof(MonRestRequester.Endpoint), "/data");
                var tag = CreateTag(client, "T1", request, MonConnectorType.Rest, "jpath=\"$.value\"@Double");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                WaitForValues(client, 42.75, tag);
                answer = "{\"value\": 7.5}";
                WaitForValues(client, 7.5, tag);
            });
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
        private static void ReadTableThroughChannel<TChannel, TQuery, TDataSet>(MonConnectorType connectorType, Action<TChannel> setUp)
            where TChannel : IMonPrimaryDevice where TQuery : IMonCustomSqlRequester where TDataSet : IMonTimeStampedSql
        {
            var table = "dc_readings_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Execute($"CREATE TABLE public.{table} (sample_timestamp timestamp NOT NULL, value double precision); " +
                $"INSERT INTO public.{table} VALUES ('2024-01-01 10:00:00', 1.25), ('2024-01-01 10:00:01', 42.75)");
            try
            {
                RunServer(client =>
                {
                    var channel = CreateDevice<TChannel>(client);
                    setUp(channel);
                    var query = CreateSubDevice<TQuery>(channel, "Newest");
                    MonTestContext.Set(query, nameof(IMonCustomSqlRequester.Template),
                        MonPostgresCustomSql.GenerateDefaultQueryTemplate($"select value from public.{table} order by sample_timestamp desc limit 1"));
                    var dataSet = CreateSubDevice<TDataSet>(channel, "Readings");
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

        private static void RunServer(Action<MonClient> test)
        {
            using var server = new MonServerFolder();
            var client = new MonClient { Host = "127.0.0.1", Port = (ushort) server.Port, UserName = "admin", Password = "" };
            try
            {
                server.Start();
                client.Connect();
                test(client);
            }
            finally
            {
                client.Dispose();
            }
        }

        private static T CreateDevice<T>(MonClient client)
        {
            MonTestContext.Call(client.DeviceManager, "CreateDevice", new MonTextId("Channel"), MonReflectionUtils.GetShortQualifiedName(typeof(T)));
            return (T) client.DeviceManager.Devices.Single();
        }

        /// <summary>
        /// A sub device made by the device's CreateSubDevice, a caller-access method of its base class.
        /// </summary>
        private static T CreateSubDevice<T>(IMonPrimaryDevice device, string id)
        {
            Invoke(device, typeof(MonDeviceBase<,,,,,>).GetMethod("CreateSubDevice", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(MonTextId), typeof(string) }),
                new MonTextId(id), MonReflectionUtils.GetShortQualifiedName(typeof(T)));
            return (T) device.SubDevices.Single(x => x.ID.ToString() == id);
        }

        private static MonTag CreateTag(MonClient client, string id, IMonDeviceBase device, MonConnectorType connectorType, string address)
        {
            MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId(id));
            var tag = client.TagManager.Tags.Single(x => x.ID.ToString() == id);
            MonTestContext.Set(tag, nameof(MonTag.Device), device);
            MonTestContext.Set(tag, nameof(MonTag.UpdateRate), 200u);
            Invoke(tag, typeof(MonTag).GetMethod("SetDataAddressPrivate", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(IMonDataAddressPrototype) }),
                MonConnectorAddressParser.Get(connectorType).Parse(address, MonPrototypeSettings.Deep));
            return tag;
        }

        private static void Invoke(IMonSummaryTrackingObject target, MethodInfo method, params object[] arguments)
        {
            var callerInfo = new MonMethodCallerInfo(MonMethodSignature.Generate(method), arguments, method.Name);
            MonMosUtils.ExecuteTransaction(target.Context, new MonTransactionDescriptor(target, callerInfo), null);
        }

        /// <summary>
        /// Reads the tags with readvalue until each has the value with a Good status.
        /// </summary>
        private static void WaitForValues(MonClient client, double expected, params MonTag[] tags)
        {
            var connection = new MonConnectionData { Host = client.Host, Port = client.Port, Username = client.UserName, Password = client.Password };
            var request = new MonReadValueRequest(tags.Select(x => x.GetObjectWeakPath()).ToArray());
            var deadline = DateTime.UtcNow.AddSeconds(30);
            MonReadValueResult[] values;
            do
            {
                values = MonServerProxy.ReadValue(request, connection, client.ClientVersion, client.SocketHandler).Values;
                if (values.All(x => x.Status.IsGood() && Equals(x.ActualValue, expected)))
                    return;
                Thread.Sleep(200);
            }
            while (DateTime.UtcNow < deadline);

            Assert.Fail("Not in time: " + string.Join(", ", values.Select(x => $"{x.Status.Meaning} {x.ActualValue}")));
        }
    }
}
