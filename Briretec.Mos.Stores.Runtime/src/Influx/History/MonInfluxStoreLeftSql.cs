/*
 * Store-specific left-stage query. The constructor passes the read parameters, continue point,
 * target identifiers, tag-set keys and fields unchanged to MonInfluxLeftSql.
 * MonInfluxStoreHistoryReader.CreateLeftSql builds it from the keys and fields gathered by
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

    public sealed class MonInfluxStoreLeftSql : MonInfluxLeftSql
    {
        public MonInfluxStoreLeftSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement, HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields) : base(@params, continuePoint, database, retentionPolicy, measurement, keys,
            fields)
        {
        }
    }
}
