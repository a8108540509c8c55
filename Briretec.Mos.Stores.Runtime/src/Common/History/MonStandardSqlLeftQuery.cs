/*
 * Builds the query for samples lying just outside the requested range on the side the read starts
 * from, tagged with the Left stage.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime.History;
using System;
using System.Collections.Generic;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlLeftQuery: MonStandardSqlQuery
	{
		public MonStandardSqlLeftQuery(
			[NotNull] MonReadHistoryParameters @params,
			MonHistoryContinuePoint continuePoint,
			string database,
			string schema,
			string tablePrefix,
			IList<int> seriesIds,
			Func<MonStandardSqlQueryTemplate> templateInstanceFunc,
			string parameterPrefix)
			: base(@params, continuePoint, database, schema, tablePrefix, seriesIds,
				templateInstanceFunc, parameterPrefix)

		{
		}

		protected override string GetTimeWhereText()
		{
			if (Options.IsForward)
			{
				return TimeColumnName + " < " + StartTimeWithPrefix; 
			}

			return TimeColumnName + " > " + EndTimeWithPrefix; 
		}

		public override MonReadHistoryStage Stage => MonReadHistoryStage.Left;
	}
}
