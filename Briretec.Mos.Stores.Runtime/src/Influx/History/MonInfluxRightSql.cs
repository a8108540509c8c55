/*
 * Right-stage query: the raw SELECT with a time filter that reaches past one bound of the
 * requested range rather than inside it.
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

    public abstract class MonInfluxRightSql : MonInfluxRawSql
    {
        protected MonInfluxRightSql(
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
            // With an identical time, the filter is strictly after EndTime. A forward read takes
            // rows at or after EndTime, so an EndTime of Unix 5000 ms gives "time >= 5000ms". Each
            // branch relies on the bound it reads holding a value.
            if (Options.IsIdenticalTime)
                return TimeColumnName + " > " + MonDateTimeUtils.ToUnixMilliseconds(Options.EndTime.Value)
                    .ToString(CultureInfo.InvariantCulture) + "ms";

            if (Options.IsForward)
                return TimeColumnName + " >= " + MonDateTimeUtils.ToUnixMilliseconds(Options.EndTime.Value)
                    .ToString(CultureInfo.InvariantCulture) + "ms";

            // Any read that is neither identical-time nor forward takes this branch and looks at
            // or before StartTime.
            return TimeColumnName + " <= " + MonDateTimeUtils.ToUnixMilliseconds(Options.StartTime.Value)
                .ToString(CultureInfo.InvariantCulture) + "ms";
        }

        public override MonReadHistoryStage Stage => MonReadHistoryStage.Right;
    }
}
