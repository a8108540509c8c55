/*
 * Reads historian data from MySQL by supplying what the generic SQL history reader leaves open: a
 * MySqlConnector connection built from the store provider, a MySqlCommand whose parameters match
 * the generated SQL, the MySQL query template, and the '@' placeholder prefix.
 */
using System.Net.Security;
using System.Text;
using MySqlConnector;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.MySql;
using Briretec.Mos.Stores.StandardSql;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using System.Data.Common;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.MySql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.MySql.History.Readers
{
    public class MonMySqlHistoryReader : MonStandardSqlHistoryReader<IMonMySqlStoreAddressPrototype>
    {
        public MonMySqlHistoryReader(IMonRuntimeHistorian historian,
                                     IMonStandardSqlStoreProviderPrototype prototype,
                                     [NotNull] IDictionary<MonRuntimeTimeSeries, int> seriesIds,
                                     string userAgent,
                                     RemoteCertificateValidationCallback certificateValidation)
            : base(historian, prototype, seriesIds, userAgent, certificateValidation) {}

        protected override DbConnection CreateConnection(IMonStandardSqlStoreProviderPrototype proto,
                                             string applicationName,
                                             RemoteCertificateValidationCallback certificateValidation)
        {
            // The prototype must implement IMonCommonMySqlStoreProvider, otherwise the cast throws
            // InvalidCastException.
            return MonMySqlUtils.CreateConnection(MonMySqlUtils.GetConnectionString((IMonCommonMySqlStoreProvider) proto, applicationName, true));
        }

        protected override DbCommand CreateCommandWithParameters(DbConnection connection,
                                                     MonReadHistoryParameters @params,
                                                     MonHistorySql query,
                                                     StringBuilder sql)
        {
            var cmd = new MySqlCommand(sql.ToString(), (MySqlConnection) connection);
            // Each time bound is added only when set, together with its next-bound value from the
            // query; these names must match the placeholders written into sql.
            if (@params.StartTime != null)
            {
                cmd.Parameters.AddWithValue("startTime", @params.StartTime);
                cmd.Parameters.AddWithValue("nextStartTime", query.NextStartTime);
            }

            if (@params.EndTime != null)
            {
                cmd.Parameters.AddWithValue("endTime", @params.EndTime);
                cmd.Parameters.AddWithValue("nextEndTime", query.NextEndTime);
            }

            // One parameter per series id, named from the id itself: id 42 becomes s_id_42,
            // referenced in SQL as @s_id_42; the dictionary key is not used.
            foreach (var (_, seriesId) in this.SeriesIds)
            {
                var parameterName = $"s_id_{seriesId}";
                cmd.Parameters.AddWithValue(parameterName, seriesId);
            }

            return cmd;
        }

        protected override MonStandardSqlQueryTemplate CreateTemplate()
        {
            return new MonMySqlQueryTemplate();
        }

        /// <summary>
        /// Prefix written before parameter names in the generated SQL; MySqlConnector accepts '@'
        /// placeholders.
        /// </summary>
        protected override string DatabaseParameterPrefix => "@";
    }
}
