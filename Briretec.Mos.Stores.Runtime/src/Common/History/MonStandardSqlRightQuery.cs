/*
 * Builds the query for samples lying just beyond the requested range on the side the read ends at,
 * tagged with the Right stage.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime.History;
using System;
using System.Collections.Generic;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlRightQuery : MonStandardSqlQuery
	{
		public MonStandardSqlRightQuery(
			[NotNull] MonReadHistoryParameters @params,
			MonHistoryContinuePoint continuePoint,
			string database,
			string schema,
			string tablePrefix,
			IList<int> seriesIds,
			Func<MonStandardSqlQueryTemplate> templateInstanceFunc,
			string parameterPrefix)
			: base(@params, continuePoint, database, schema, tablePrefix, seriesIds, templateInstanceFunc, parameterPrefix)

		{

		}

		/// <summary>
		/// When start and end times are identical, the query takes samples strictly after the end.
		/// Otherwise forward reads take samples at or after the end time, and backward reads at or
		/// before the start time.
		/// </summary>
		protected override string GetTimeWhereText()
		{
			if (Options.IsIdenticalTime)
			{
				return TimeColumnName + " > " + EndTimeWithPrefix; 
			}

			if (Options.IsForward)
			{
				return TimeColumnName + " >= " + EndTimeWithPrefix;
			}

			return TimeColumnName + " <= " + StartTimeWithPrefix;
		}


		public override MonReadHistoryStage Stage => MonReadHistoryStage.Right;
	}
}
