/*
 * Supplies the SQL Server pieces of a standard SQL history reader: opening a connection from the
 * provider prototype, filling a command with time-range and series-id parameters, and choosing the
 * SQL Server query template with an "@" parameter prefix. The base reader calls these overrides.
 * The parameter names added here must match the names the generated query text uses, such as the
 * s_id_{id} names that MonMsSqlQueryTemplate emits.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Security;
using System.Text;
using Microsoft.Data.SqlClient;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.MsSql;
using Briretec.Mos.Stores.MsSql.TsAddresses;

namespace Briretec.Mos.Stores.Runtime.MsSql.History
{
    /// <summary>
    /// Provides a history reader implementation specific to interaction with a Microsoft SQL Server database.
    /// </summary>
    public sealed class MonMsSqlHistoryReader : MonStandardSqlHistoryReader<IMonMsSqlStoreAddressPrototype>
    {
        #region Construction and Destruction

        public MonMsSqlHistoryReader(IMonRuntimeHistorian historian, IMonStandardSqlStoreProviderPrototype prototype, [NotNull] IDictionary<MonRuntimeTimeSeries, int> seriesIds, string userAgent, RemoteCertificateValidationCallback certificateValidation)
            : base(historian, prototype, seriesIds, userAgent, certificateValidation)
        { }

        #endregion Construction and Destruction

        #region Method Implementations

        protected override DbConnection CreateConnection(IMonStandardSqlStoreProviderPrototype proto, string applicationName, RemoteCertificateValidationCallback certificateValidation)
        {
            // The prototype is cast to IMonCommonMsSqlStoreProvider, so a prototype that does not
            // implement it throws InvalidCastException; the credential comes back separately and
            // is passed along with the connection string.
            var connectionString = MonMsSqlUtils.GetConnectionString((IMonCommonMsSqlStoreProvider)proto, applicationName, out SqlCredential credential);
            return MonMsSqlUtils.CreateConnection(connectionString, credential);
        }

        protected override DbCommand CreateCommandWithParameters(DbConnection connection, MonReadHistoryParameters @params, MonHistorySql query, StringBuilder sql)
        {
            // The base-typed connection is cast back to SqlConnection, so it has to be one that
            // CreateConnection produced.
            var command = new SqlCommand(sql.ToString(), (SqlConnection)connection);

            // The start and next-start parameters are added only when a start time is given, so
            // the query text may refer to them only in that case; the same holds for the end pair
            // below.
            if (@params.StartTime.HasValue)
            {
                command.Parameters.AddWithValue(@"startTime", @params.StartTime);
                command.Parameters.AddWithValue("nextStartTime", query.NextStartTime);
            }

            if (@params.EndTime.HasValue)
            {
                command.Parameters.AddWithValue(@"endTime", @params.EndTime);
                command.Parameters.AddWithValue("nextEndTime", query.NextEndTime);
            }

            // Adds one parameter per series id: for example, id 7 gives s_id_7 with value 7,
            // matching the lookup rows the template writes. The time series key itself is not used
            // here.
            foreach (var (ts, id) in SeriesIds)
            {
                string s_id_param = string.Format(@"s_id_{0}", id);
                command.Parameters.AddWithValue(s_id_param, id);
            }

            return command;
        }

        protected override MonStandardSqlQueryTemplate CreateTemplate()
        {
            return new MonMsSqlQueryTemplate();
        }

        protected override string DatabaseParameterPrefix => "@";

        #endregion Method Implementations
    }
}
