/*
 * Base for the SQL history queries. It keeps the table location, the series ids and the parameter
 * prefix, and derives the prefixed parameter names once in the constructor. Query text is produced
 * by handing these, plus the limit, the order and a time condition, to a template created on
 * demand. Subclasses may replace the time condition; the default one bounds sample_time by the
 * next start and end parameters.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using System;
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonStandardSqlQuery: MonHistorySql
	{
		public const string START_TIME_PARAM = "startTime";
		public const string NEXT_START_TIME_PARAM = "nextStartTime";
		public const string END_TIME_PARAM = "endTime";
		public const string NEXT_END_TIME_PARAM = "nextEndTime";
		public const string TS_ID_PAR_FORMAT = "s_id_{0}";

		public const string WHERE_AND = " AND ";

		protected readonly string Database;
		protected readonly string Schema;
		protected readonly string TablePrefix;
		private readonly string _parameterPrefix;
		protected readonly IList<int> SeriesIds;
		private readonly Func<MonStandardSqlQueryTemplate> _templateInstanceFunc;



		protected MonStandardSqlQuery(
			[NotNull] MonReadHistoryParameters @params, 
			MonHistoryContinuePoint continuePoint,
			string database,
			string schema,
			string tablePrefix,
			IList<int> seriesIds,
			Func<MonStandardSqlQueryTemplate> templateInstanceFunc,
			string parameterPrefix)
			: base(@params, continuePoint)
		{
			Database = database;
			Schema = schema;
			TablePrefix = tablePrefix;
			SeriesIds = seriesIds;
			_templateInstanceFunc = templateInstanceFunc;
			_parameterPrefix = parameterPrefix;
			// With prefix ":", StartTimeWithPrefix becomes ":startTime"; values must be bound
			// under exactly these names, since the query text refers to them.
			StartTimeWithPrefix = parameterPrefix + START_TIME_PARAM;
			NextStartTimeWithPrefix = parameterPrefix + NEXT_START_TIME_PARAM;
			EndTimeWithPrefix = parameterPrefix + END_TIME_PARAM;
			NextEndTimeWithPrefix = parameterPrefix + NEXT_END_TIME_PARAM;
			IdFormWithPrefix = parameterPrefix + TS_ID_PAR_FORMAT;
		}

		protected sealed override StringBuilder GenerateQuery()
		{
			// A new template is created on every call. The time condition comes from whichever
			// GetTimeWhereText override the concrete query has.
			return _templateInstanceFunc().GenerateFromTemplate(Schema, TablePrefix, SeriesIds, Limit, SqlOrder, 
				GetLimitText(), GetOrderModeText(), GetTimeWhereText(), _parameterPrefix);
		}

		protected override string GetTimeWhereText()
		{
			// With neither bound set, the result is an empty string. The start clause begins with
			// a space, and AND is added only when both bounds exist. A start equal to the left
			// bound gives " sample_time >= @nextStartTime"; otherwise ">" is used.
			string sqlText = string.Empty;
			if (Options.StartTime != null)
			{
				var operation = (Options.StartTime == Options.LeftBoundTime) ? ">=" : ">";
				sqlText = $" {TimeColumnName} {operation} {NextStartTimeWithPrefix}";
			}
			if (Options.EndTime != null)
			{
				if (Options.StartTime != null)
					sqlText += WHERE_AND;

				var operation = (Options.EndTime == Options.LeftBoundTime) ? "<=" : "<";
				sqlText += $"{TimeColumnName} {operation} {NextEndTimeWithPrefix}";
			}
			return sqlText;
		}
		protected override string TimeColumnName => "sample_time";

		public string StartTimeWithPrefix { get; }
		public string NextStartTimeWithPrefix { get; }
		public string EndTimeWithPrefix { get; }
		public string NextEndTimeWithPrefix { get; }
		public string IdFormWithPrefix { get; }
	}
}
