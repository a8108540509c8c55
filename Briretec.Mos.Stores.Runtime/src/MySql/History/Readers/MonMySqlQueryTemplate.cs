/*
 * Builds a MySQL history query as one parenthesised SELECT per series, joined with UNION ALL.
 */
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.MySql.History.Readers
{
    internal class MonMySqlQueryTemplate : MonStandardSqlQueryTemplate
    {
        public override StringBuilder GenerateFromTemplate(string schemaName, string tablePrefix, IList<int> seriesIds, long? limit, MonHistorySql.MonSqlOrder order, string limitText, string orderModeText, string timeWhereText, string parameterPrefix)
        {
            var sql = new StringBuilder();

            // Each series gets its own ORDER BY and limit text, so the limit applies per series;
            // e.g. ids [3, 7] give two subqueries filtering tag_id = 3 and tag_id = 7, and an
            // empty list gives an empty builder.
            for (var i = 0; i < seriesIds.Count; i++)
            {
                var seriesId = seriesIds[i];
                if (i > 0)
                {
                    sql.AppendLine("UNION ALL");
                }

                sql.Append(
                    $"(SELECT {"sample_time"}, {"sample_value"}, {"sample_status"}, {"tag_id"} FROM {tablePrefix + "_data"} WHERE {"tag_id"} = {seriesId} and {timeWhereText} ORDER BY sample_time {orderModeText}  {limitText})");
            }

            return sql;
        }
    }
}
