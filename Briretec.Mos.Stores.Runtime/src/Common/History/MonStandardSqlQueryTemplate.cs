/*
 * Renders the SQL text for a history query from the schema, table prefix, series ids, limit, order
 * and pre-built clause texts.
 */
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonStandardSqlQueryTemplate
	{
		public abstract StringBuilder GenerateFromTemplate(string schemaName,
			string tablePrefix, IList<int> seriesIds, long? limit,
			MonHistorySql.MonSqlOrder order, string limitText, string orderModeText, string timeWhereText, string parameterPrefix);
	}
}
