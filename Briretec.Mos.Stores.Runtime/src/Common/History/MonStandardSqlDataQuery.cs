/*
 * SQL data query for the general-data stage of a history read. The constructor forwards all
 * arguments to its base, and the class only fixes Stage to GeneralData.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlDataQuery : MonStandardSqlQuery
	{
		public MonStandardSqlDataQuery(
			[NotNull] MonReadHistoryParameters @params,
			MonHistoryContinuePoint continuePoint,
			string database,
			string schema,
			string tablePrefix,
			IList<int> seriesIds,
			Func<MonStandardSqlQueryTemplate> templateInstanceFunc,
			string parameterPrefix) : base(@params, continuePoint, database, schema, tablePrefix, seriesIds, templateInstanceFunc, parameterPrefix)
		{
		}

		public override MonReadHistoryStage Stage => MonReadHistoryStage.GeneralData;
	}
}
