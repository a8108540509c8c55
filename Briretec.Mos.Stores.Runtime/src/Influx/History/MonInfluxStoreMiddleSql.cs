/*
 * Store-specific middle-stage query. The constructor hands every argument unchanged to
 * MonInfluxMiddleSql, which adds the exact-time match for identical times.
 * MonInfluxStoreHistoryReader.CreateMiddleSql builds it from the keys and fields gathered by
 * TakeSqlParameters.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System.Collections.Generic;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

    #endregion

    public sealed class MonInfluxStoreMiddleSql : MonInfluxMiddleSql
    {
        public MonInfluxStoreMiddleSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement, HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields) : base(@params, continuePoint, database, retentionPolicy, measurement, keys,
            fields)
        {
        }
    }
}
