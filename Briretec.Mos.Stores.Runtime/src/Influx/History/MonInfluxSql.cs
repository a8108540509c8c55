/*
 * Base for Influx history queries. It keeps the target database, retention policy, measurement,
 * tag-set keys and field names that subclasses turn into query text. It also supplies the default
 * range filter on the time column. The range values come from NextStartTime and NextEndTime of the
 * base class, while the Options values decide whether each bound is present and whether it is
 * inclusive.
 */
using System.Globalization;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System.Collections.Generic;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Core.Utils;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Common.History;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

    #endregion

    public abstract class MonInfluxSql : MonHistorySql
    {
        protected MonInfluxSql(
            MonReadHistoryParameters @params,
            MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database,
            MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields)
            : base(@params, continuePoint)
        {
            Database = database;
            RetentionPolicy = retentionPolicy;
            Measurement = measurement;
            Keys = keys;
            Fields = fields;
        }

        protected override string TimeColumnName => "time";

        protected override string GetTimeWhereText()
        {
            var timeSql = string.Empty;

            if (Options.StartTime != null)
            {
                var value = MonDateTimeUtils.ToUnixMilliseconds(NextStartTime.Value).ToString(CultureInfo.InvariantCulture) +
                            "ms";

                // The lower bound is inclusive only when StartTime equals LeftBoundTime. For
                // example, NextStartTime at Unix 1500 ms then gives " time >= 1500ms".
                var equality = Options.StartTime == Options.LeftBoundTime ? ">=" : ">";

                timeSql = $" {TimeColumnName} {equality} {value}";
            }

            if (Options.EndTime != null)
            {
                var value = MonDateTimeUtils.ToUnixMilliseconds(NextEndTime.Value).ToString(CultureInfo.InvariantCulture) +
                            "ms";

                // The AND joiner is added only when a start clause exists. With neither bound set,
                // the result is an empty string.
                if (Options.StartTime != null) timeSql += " AND ";

                // The upper bound is inclusive when EndTime equals LeftBoundTime and strict
                // otherwise.
                var equality = Options.EndTime == Options.LeftBoundTime ? "<=" : "<";

                timeSql += $"{TimeColumnName} {equality} {value}";
            }

            return timeSql;
        }

        /// <summary>
        /// Static condition handed to the tag where-clause builder in MonInfluxRawSql.
        /// </summary>
        protected abstract string TagsetWhereStaticSql { get; }

        public MonInfluxQlIdentifier Database { get; }

        public MonInfluxQlIdentifier RetentionPolicy { get; }

        public MonInfluxQlIdentifier Measurement { get; }

        public HashSet<MonInfluxConnectorTagAddressKey> Keys { get; }

        public IEnumerable<string> Fields { get; }
    }
}
