/*
 * Builds a SQL Server history query that turns the requested series ids into an inline VALUES
 * table. Through CROSS APPLY, it reads each series' rows from the schema's data table, filtered by
 * the supplied time condition. A row limit switches the query to a per-series TOP with ordering
 * inside the subquery; otherwise the combined result is ordered once at the end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.MsSql.History
{
    public sealed class MonMsSqlQueryTemplate : MonStandardSqlQueryTemplate
    {
        public override StringBuilder GenerateFromTemplate(string schemaName, string tablePrefix, IList<int> seriesIds, long? limit,
            MonHistorySql.MonSqlOrder order, string limitText, string orderModeText, string timeWhereText, string parameterPrefix)
        {
            // Each id becomes a parenthesised parameter reference: for example, ids 3 and 5 with
            // prefix @ give (@s_id_3),(@s_id_5), which form the rows of lookup_ids.
            var ids = seriesIds.Select(x => $@"({parameterPrefix}s_id_{x.ToString(CultureInfo.InvariantCulture)})");
            var values = string.Join(",", ids);
            string selectSampleTime = $@"select {@"sample_time"}, {@"sample_value"}, {@"sample_status"}, {@"tag_id"} from (values {values}) as lookup_ids (lid)";

            string distinctSearchPart;
            string searchOrder;
            string timeOrder;

            // Without a limit, ordering applies to the whole joined result. With a limit, TOP n
            // and its ORDER BY sit inside the applied subquery, so each series yields its first n
            // rows by sample time.
            if (limit is null)
            {
                distinctSearchPart = string.Empty;
                searchOrder = string.Empty;
                timeOrder = $@"order by {@"sample_time"} {orderModeText}";
            }
            else
            {
                distinctSearchPart = @" top " + limit.Value.ToString(CultureInfo.InvariantCulture);
                searchOrder = $@"order by {@"sample_time"} {orderModeText}";
                timeOrder = string.Empty;
            }

            // The table name is tablePrefix plus _data, so prefix hist gives schema.hist_data; lid
            // from the lookup table ties each applied subquery to one tag_id.
            string runningWindowsFilterJoin = $@"cross apply (select {distinctSearchPart} * from {schemaName}.{tablePrefix + @"_data"} where lid = {@"tag_id"} and {timeWhereText} {searchOrder}) as t {timeOrder}";

            var builder = new StringBuilder();
            builder.AppendLine(selectSampleTime);
            builder.AppendLine(runningWindowsFilterJoin);

            return builder;
        }
    }
}
