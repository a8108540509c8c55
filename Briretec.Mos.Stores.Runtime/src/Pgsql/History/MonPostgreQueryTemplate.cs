/*
 * Builds PostgreSQL history SQL that turns the series id parameters into a VALUES lookup table and
 * joins each id laterally to its own subquery on the data table. Because ordering and limit sit
 * inside the lateral subquery, they apply to each series separately, not to the combined result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.Pgsql.History
{
    public sealed class MonPostgreQueryTemplate : MonStandardSqlQueryTemplate
    {
        public override StringBuilder GenerateFromTemplate(string schemaName, string tablePrefix, IList<int> seriesIds,
            long? limit, MonHistorySql.MonSqlOrder order, string limitText, string orderModeText,
            string timeWhereText, string parameterPrefix)
        {
            // With ids 3 and 5 and prefix "@", this yields (@s_id_3) and (@s_id_5), which are
            // joined into "(values (@s_id_3),(@s_id_5)) as lookup_ids (lid)".
            var idsSequence = seriesIds.Select(x=> $"({string.Format($"{parameterPrefix}s_id_{{0}}", x.ToString(CultureInfo.InvariantCulture))})");
            var seriesIdsClause = string.Join(",", idsSequence);
            var selectLookupIds =
                $"select {"sample_time"}, {"sample_value"}, {"sample_status"}, {"tag_id"} from (values {seriesIdsClause}) as lookup_ids (lid)";
            var joinLateral =
                $"join lateral (select * from {(schemaName)}.{(tablePrefix + "_data")} where lid = {("tag_id")} and {(timeWhereText)} order by {("sample_time")} {orderModeText} {limitText}) t on true";
            var sql = new StringBuilder();
            sql.AppendLine(selectLookupIds);
            sql.AppendLine(joinLateral);
            return sql;
        }
    }
}
