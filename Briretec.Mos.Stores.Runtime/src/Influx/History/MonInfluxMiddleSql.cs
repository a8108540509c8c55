/*
 * Middle-stage InfluxQL query. It reuses the raw SELECT built by MonInfluxRawSql and changes only
 * the time filter. When the options mark an identical time, the query matches one exact timestamp
 * instead of a range.
 */
using System.Globalization;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System.Collections.Generic;

    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Core.Utils;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

    #endregion

    public abstract class MonInfluxMiddleSql : MonInfluxRawSql
    {
        protected MonInfluxMiddleSql(
            MonReadHistoryParameters @params,
            MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database,
            MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields)
            : base(@params, continuePoint, database, retentionPolicy, measurement, keys, fields)
        {
        }

        protected override string GetTimeWhereText()
        {
            // Without an identical time, the range filter from MonInfluxSql applies unchanged.
            if (!Options.IsIdenticalTime) return base.GetTimeWhereText();

            // StartTime must hold a value on this path. For example, a StartTime of Unix 2000 ms
            // yields " time = 2000ms".
            var ts = MonDateTimeUtils.ToUnixMilliseconds(Options.StartTime.Value)
                .ToString(CultureInfo.InvariantCulture) + "ms";

            return $" {TimeColumnName} = {ts}";
        }

        public override MonReadHistoryStage Stage => MonReadHistoryStage.Middle;
    }
}
