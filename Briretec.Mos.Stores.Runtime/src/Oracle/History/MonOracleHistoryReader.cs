/*
 * Oracle flavour of the standard SQL history reader: it opens connections through MonOracleUtils,
 * binds time bounds and series ids as named parameters, and supplies a query template. The
 * template emits one sub-select per series, joined with UNION ALL, and each sub-select is ordered
 * and cut with FETCH FIRST. The ":" prefix is the one the parameter pruning step searches for in
 * the command text.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Oracle;
using Briretec.Mos.Stores.Oracle.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.StandardSql;
using Oracle.ManagedDataAccess.Client;

namespace Briretec.Mos.Stores.Runtime.Oracle.History
{
	public class MonOracleHistoryReader : MonStandardSqlHistoryReader<IMonOracleAddressPrototype>
	{
		private readonly int _requestTimeout;
		public MonOracleHistoryReader(IMonRuntimeHistorian historian, IMonStandardSqlStoreProviderPrototype prototype, [NotNull] IDictionary<MonRuntimeTimeSeries, int> seriesIds, string userAgent, RemoteCertificateValidationCallback certificateValidation, int requestTimeout) : base(historian, prototype, seriesIds, userAgent, certificateValidation)
		{
			_requestTimeout = requestTimeout;
		}

		protected override DbConnection CreateConnection(IMonStandardSqlStoreProviderPrototype proto, string applicationName, RemoteCertificateValidationCallback certificateValidation)
		{
			return MonOracleUtils.CreateConnection(MonOracleUtils.GetConnectionString((IMonCommonOracleStoreProvider)proto, applicationName), applicationName);
		}

		protected override DbCommand CreateCommandWithParameters(DbConnection connection, MonReadHistoryParameters @params, MonHistorySql query, StringBuilder sql)
		{
			var command = new OracleCommand(sql.ToString(), (OracleConnection) connection);
			// The stored timeout is in milliseconds and the command takes whole seconds, so 2500
			// becomes 2.
			command.CommandTimeout = _requestTimeout / 1000;
			// Each bound brings a second "next" parameter whose value comes from the query object,
			// not from the request.
			if (@params.StartTime != null)
			{
				command.Parameters.Add("startTime", OracleDbType.TimeStamp);
				command.Parameters[command.Parameters.Count - 1].Value = @params.StartTime;
				command.Parameters.Add("nextStartTime", OracleDbType.TimeStamp);
				command.Parameters[command.Parameters.Count - 1].Value = query.NextStartTime;
			}
			if (@params.EndTime != null)
			{
				command.Parameters.Add("endTime", OracleDbType.TimeStamp);
				command.Parameters[command.Parameters.Count - 1].Value =  @params.EndTime;
				command.Parameters.Add("nextEndTime", OracleDbType.TimeStamp);
				command.Parameters[command.Parameters.Count - 1].Value = query.NextEndTime;
			}
			// One parameter per series, named after its id: id 7 becomes s_id_7 with value 7.
			foreach (var (series, sid) in SeriesIds)
			{
				(string s, int value) id = ($"s_id_{sid}", sid);
				command.Parameters.Add(id.s, (object)id.value);
			}
			// Any parameter the query text does not reference, such as these or the time bounds a
			// stage does not use, is removed again.
			for (var i = command.Parameters.Count - 1; i >= 0; i--)
				if (!Regex.IsMatch(command.CommandText, Regex.Escape(DatabaseParameterPrefix + command.Parameters[i].ParameterName) + @"\b"))
					command.Parameters.RemoveAt(i);
			// Binding by name lets Oracle match parameters regardless of the order they were added
			// or removed, and regardless of their position in the text.
			command.BindByName = true;
			return command;
		}

		protected override MonStandardSqlQueryTemplate CreateTemplate()
		{
			return new MonOracleQueryTemplate();
		}

		protected override string DatabaseParameterPrefix => ":";
	}

	public sealed class MonOracleQueryTemplate : MonStandardSqlQueryTemplate
	{
		public override StringBuilder GenerateFromTemplate(string schemaName, string tablePrefix,
			IList<int> seriesIds,
			long? limit, MonHistorySql.MonSqlOrder order, string limitText, string orderModeText,
			string timeWhereText, string parameterPrefix)
		{
			var sb = new StringBuilder();
			// An absent limit leaves the clause empty. The number is formatted with the invariant
			// culture so no culture-specific digit grouping reaches the SQL.
			var limitStr = limit.HasValue ? $"FETCH FIRST {limit.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)} ROWS ONLY" : string.Empty;
			for (var i = 0; i < seriesIds.Count; i++)
			{
				var seriesId = seriesIds[i];
				// For ids [3, 5] this yields two sub-selects separated by one UNION ALL line.
				if (i > 0)
				{
					sb.AppendLine("UNION ALL");
				}
				// Wrapping each query in SELECT * FROM (...) applies ORDER BY and FETCH FIRST per
				// series before the union. The series id is written into the text as a literal, so
				// the s_id_ parameters are pruned unless timeWhereText mentions them.
				sb.Append(
					$"SELECT * FROM (SELECT sample_time, sample_value, sample_status, tag_id FROM {schemaName}.{tablePrefix}_data WHERE tag_id = {seriesId.ToString(System.Globalization.CultureInfo.InvariantCulture)} and {timeWhereText} ORDER BY sample_time {orderModeText} {limitStr})");
			}
			return sb;
		}
	}

}
