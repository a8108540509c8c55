using System;
using System.Diagnostics;
using System.Threading;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Tests.CoreRuntime;
using Npgsql;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// An ODBC channel on the DSN MosPostgres (Debian's PostgreSQL ODBC driver on the PostgreSQL
    /// .ci/run starts) and a time-stamped data set on a table of it: the data set's runtime polls
    /// the table through the channel's ODBC driver and hands the value to the tag.
    /// </summary>
    [Collection(MonStoreServers.Name)]
    public class MonOdbcDataSetTests
    {
        [Fact]
        public void DataSetReadsTheNewestRowOfItsTableThroughOdbc()
        {
            var table = "readings_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=mos;Password=mos;Database=postgres"))
            {
                connection.Open();
                using var command = new NpgsqlCommand(
                    $"CREATE TABLE public.{table} (sample_timestamp timestamp NOT NULL, value double precision); " +
                    $"INSERT INTO public.{table} VALUES ('2024-01-01 10:00:00', 1.25), ('2024-01-01 10:00:01', 2.5), ('2024-01-01 10:00:02', 42.75)",
                    connection);
                command.ExecuteNonQuery();
            }

            using var context = MonTestServerContext.Create();
            MonTag tag = null;
            context.Edit(() =>
            {
                var channel = (MonOdbcChannel) context.DeviceManager.CreateDevice(new MonTextId("Odbc"), typeof(MonOdbcChannel));
                channel.ConnectionString = "DSN=MosPostgres;UID=mos;PWD=mos";
                // PostgreSQL limits rows after ORDER BY and quotes names in double quotes.
                channel.LimitClauseFormat = "limit {0}";
                channel.LimitClauseLocation = MonLimitLocation.AfterOrderBy;
                channel.StartIdentQuote = "\"";
                channel.EndIdentQuote = "\"";
                var dataSet = channel.CreateSubDevice<MonOdbcTimeStampedSql>(new MonTextId("Readings"));
                dataSet.Schema = "public";
                dataSet.TableName = table;

                tag = context.TagManager.CreateTag(new MonTextId("T1"));
                tag.DataType = MonDataType.Double;
                tag.UpdateRate = 200;
                tag.Device = dataSet;
                tag.SetDataAddress(MonConnectorAddressParser.Get(MonConnectorType.Odbc).Parse("v=\"value, last\"@Double", MonPrototypeSettings.Deep));
            });

            context.StartRuntime();
            Assert.True(context.RuntimeContext.TryGetObject(tag.Stamp, out MonRuntimeTag runtimeTag));

            // The rows are read oldest first (the data set's order); the address takes the last one.
            var watch = Stopwatch.StartNew();
            MonFinalValueState state = null;
            while (watch.ElapsedMilliseconds < 20000)
            {
                runtimeTag.GetValueState(out state);
                if (state != null && state.Status.IsGood() && state.ActualValue != null) break;
                Thread.Sleep(100);
            }

            Assert.True(state != null && state.Status.IsGood(), $"No good value: {state?.Status?.Meaning}; log: {string.Join(" | ", context.LogItems)}");
            Assert.Equal(42.75, Convert.ToDouble(state.ActualValue));
        }
    }
}
