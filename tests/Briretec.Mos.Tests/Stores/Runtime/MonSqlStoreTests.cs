using System;
using System.Linq;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Runtime.Pgsql;
using Npgsql;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// The standard SQL store against the PostgreSQL server .ci/run starts on 127.0.0.1:5432, with
    /// the user mos (password mos). Each test writes a time series through the store's loop into a
    /// database of its own and reads it back through the store.
    /// </summary>
    public class MonSqlStoreTests
    {
        private static void SetUpPostgres(MonPgsqlStoreProvider store, string database, string password = "mos")
        {
            store.Host = "127.0.0.1";
            store.Port = 5432;
            store.Database = database;
            store.Username = "mos";
            store.Password = password;
        }

        [Fact]
        public void PostgresStoreWritesTheSeriesAndReadsItBack()
        {
            var database = "mos_pg_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var runtime = MonStoreTestRuntime.Start<MonPgsqlStoreProvider>(x => SetUpPostgres(x, database));
            var t0 = MonStoreTestRuntime.Now().AddSeconds(-10);

            runtime.Sample((t0, 1.5), (t0.AddSeconds(1), 2.5), (t0.AddSeconds(2), -3.25));
            runtime.WaitForWrites(3, TimeSpan.FromSeconds(30));

            // The good samples are where the store's tables say (the tag's first, bad state may
            // be there too, taken when the series started).
            using (var connection = new NpgsqlConnection($"Host=127.0.0.1;Port=5432;Username=mos;Password=mos;Database={database}"))
            {
                connection.Open();
                using var command = new NpgsqlCommand("SELECT sample_value FROM public.tssamples_data WHERE sample_status = 0 ORDER BY sample_time", connection);
                using var reader = command.ExecuteReader();
                var values = new System.Collections.Generic.List<double>();
                while (reader.Read()) values.Add(reader.GetDouble(0));
                Assert.Equal(new[] { 1.5, 2.5, -3.25 }, values);
            }

            var history = runtime.ReadHistory(t0.AddSeconds(-1), t0.AddSeconds(5));
            Assert.Equal(new[] { 1.5, 2.5, -3.25 }, history.Select(x => Convert.ToDouble(x.Value)));
            Assert.Equal(new[] { t0, t0.AddSeconds(1), t0.AddSeconds(2) }, history.Select(x => x.SourceTimestamp));
            Assert.All(history, x => Assert.True(Opc.Ua.StatusCode.IsGood(x.StatusCode)));
        }

        [Fact]
        public void DatabaseWithASessionOnItIsDroppedWhenConnectionsAreToBeKilled()
        {
            var database = "mos_pg_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var builder = new NpgsqlConnectionStringBuilder("Host=127.0.0.1;Port=5432;Username=mos;Password=mos;Pooling=false");
            Assert.False(MonPgsqlUtils.DatabaseIsExists(builder, database, null));
            using (var connection = new NpgsqlConnection(builder + ";Database=postgres"))
            {
                connection.Open();
                new NpgsqlCommand($"CREATE DATABASE {database}", connection).ExecuteNonQuery();
            }
            using var session = new NpgsqlConnection($"{builder};Database={database}");
            session.Open();

            MonPgsqlUtils.DropDatabase(builder, null, database, true);

            Assert.False(MonPgsqlUtils.DatabaseIsExists(builder, database, null));
        }

        [Fact]
        public void StoreThatCannotConnectReportsTheErrorOnceAndKeepsTrying()
        {
            // A wrong password fails every preparation: the error is logged once, the store shows
            // it, and it tries again after each pause.
            var database = "mos_pg_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var runtime = MonStoreTestRuntime.Start<MonPgsqlStoreProvider>(x => SetUpPostgres(x, database, "wrong"));

            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (runtime.Context.LogItems.Count(x => x.Contains("Prepare Store (Count: 1)")) < 3 && DateTime.UtcNow < deadline)
                System.Threading.Thread.Sleep(50);

            Assert.True(runtime.Context.LogItems.Count(x => x.Contains("Prepare Store (Count: 1)")) >= 3, string.Join(" | ", runtime.Context.LogItems));
            var errors = runtime.Context.LogItems.Where(x => x.StartsWith("Error")).ToList();
            Assert.Single(errors);
            Assert.Contains("password", errors[0], StringComparison.OrdinalIgnoreCase);
            Assert.True((bool) runtime.Store.GetType().GetProperty("HasError").GetValue(runtime.Store));
        }
    }
}
