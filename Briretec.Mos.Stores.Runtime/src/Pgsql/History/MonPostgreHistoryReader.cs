/*
 * Reads history for PostgreSQL stores within the standard SQL historian framework. Connections are
 * opened through MonPgsqlUtils with the certificate callback. Commands carry the generated SQL
 * plus named parameters for the time window and for each series id. The SQL itself comes from
 * MonPostgreQueryTemplate, and the "@" prefix ties the parameter names in that text to the ones
 * bound here.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Security;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.StandardSql;
using Npgsql;

namespace Briretec.Mos.Stores.Runtime.Pgsql.History
{
    public sealed class MonPostgreHistoryReader : MonStandardSqlHistoryReader<IMonPgsqlStoreAddressPrototype>
    {
        public MonPostgreHistoryReader(IMonRuntimeHistorian historian, IMonStandardSqlStoreProviderPrototype prototype, [JetBrains.Annotations.NotNull, NotNull] IDictionary<MonRuntimeTimeSeries, int> seriesIds, string userAgent, RemoteCertificateValidationCallback certificateValidation) : base(historian, prototype, seriesIds, userAgent, certificateValidation)
        {
        }

        protected override DbConnection CreateConnection(IMonStandardSqlStoreProviderPrototype proto,
            string applicationName, RemoteCertificateValidationCallback certificateValidation)
        {
            // The cast throws InvalidCastException if the prototype does not implement
            // IMonCommonPgsqlStoreProvider.
            return MonPgsqlUtils.CreateConnection(MonPgsqlUtils.GetConnectionString((IMonCommonPgsqlStoreProvider) proto, applicationName), certificateValidation);
        }


        protected override DbCommand CreateCommandWithParameters(
            DbConnection connection, MonReadHistoryParameters @params,
            MonHistorySql query, System.Text.StringBuilder sql)
        {
            // The connection must be an NpgsqlConnection, which holds when it came from
            // CreateConnection above.
            var command = new NpgsqlCommand(sql.ToString(), (NpgsqlConnection) connection);
            if (@params.StartTime.HasValue)
            {
                // SpecifyKind only relabels the kind and does not convert the time: 10:00
                // Unspecified becomes 10:00 Local.
                var startTime = DateTime.SpecifyKind(@params.StartTime.Value, DateTimeKind.Local);
                command.Parameters.AddWithValue("startTime", startTime);
                var nextStartTime = query.NextStartTime.HasValue
                    ? DateTime.SpecifyKind(query.NextStartTime.Value, DateTimeKind.Local)
                    : query.NextStartTime;
                // The cast to object allows ?? to fall back to DBNull. The parameter is therefore
                // always present whenever startTime is, even if no next start time exists.
                command.Parameters.AddWithValue("nextStartTime", (object) nextStartTime ?? DBNull.Value);
            }


            if (@params.EndTime.HasValue)
            {
                var endTime = DateTime.SpecifyKind(@params.EndTime.Value, DateTimeKind.Local);
                command.Parameters.AddWithValue("endTime", endTime);
                var nextEndTime = query.NextEndTime.HasValue
                    ? DateTime.SpecifyKind(query.NextEndTime.Value, DateTimeKind.Local)
                    : query.NextEndTime;
                command.Parameters.AddWithValue("nextEndTime", (object) nextEndTime ?? DBNull.Value);
            }

            // One parameter is bound per series id, named to match the template. Id 7 gives s_id_7
            // with the value 7, which the SQL refers to as @s_id_7.
            foreach (var (timeSeries, id) in SeriesIds)
            {
                var i = id;
                var name = $"s_id_{i}";
                command.Parameters.AddWithValue(name, i);
            }


            return command;
        }

        protected override MonStandardSqlQueryTemplate CreateTemplate()
        {
            return new MonPostgreQueryTemplate();
        }

        /// <summary>
        /// This prefix is handed to the query template and placed before each s_id_ name.
        /// </summary>
        protected override string DatabaseParameterPrefix { get; } = "@";
    }
}
