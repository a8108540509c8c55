/*
 * Store-specific right-stage query. The constructor hands every argument unchanged to
 * MonInfluxRightSql, whose time filter reaches past one range bound.
 * MonInfluxStoreHistoryReader.CreateRightSql builds it from the keys and fields gathered by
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

    public sealed class MonInfluxStoreRightSql : MonInfluxRightSql
    {
        public MonInfluxStoreRightSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement, HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields) : base(@params, continuePoint, database, retentionPolicy, measurement, keys,
            fields)
        {
        }
    }
}
