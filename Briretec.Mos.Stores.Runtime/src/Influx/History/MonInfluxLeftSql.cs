/*
 * Builds the Left stage of an Influx history read, which covers the side of the requested range
 * that the read moves away from. The base raw query supplies everything else; this class only
 * overrides the time condition and reports the Left stage.
 */
using System.Collections.Generic;
using System.Globalization;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public abstract class MonInfluxLeftSql : MonInfluxRawSql
    {
        protected MonInfluxLeftSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy, MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys, IEnumerable<string> fields) : base(@params, continuePoint, database,
            retentionPolicy, measurement, keys, fields)
        {
        }

        /// <summary>
        /// For a forward read it picks points before StartTime; for a backward read, points after
        /// EndTime. Whichever time is used must be set, since reading Value of a null nullable
        /// throws InvalidOperationException.
        /// </summary>
        protected override string GetTimeWhereText()
        {
            if (Options.IsForward)
            {
                // For example, a StartTime of 1000 ms after the Unix epoch gives TimeColumnName +
                // " < 1000ms". The invariant culture keeps separators out of the number.
                return TimeColumnName + " < " + Options.StartTime.Value.ToUnixMilliseconds()
                                              .ToString(CultureInfo.InvariantCulture) + "ms";
            }

            return TimeColumnName + " > " + Options.EndTime.Value.ToUnixMilliseconds()
                                      .ToString(CultureInfo.InvariantCulture) + "ms";
        }

        public override MonReadHistoryStage Stage { get; } = MonReadHistoryStage.Left;
    }
}
