/*
 * Names the three connector query builders, left, middle and right, that the connector history
 * reader creates. Each one passes its arguments straight to its Influx base class and adds no
 * behaviour of its own. The base class chooses the time filter and stage, and these sealed types
 * only fix the type arguments the generic reader needs.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public sealed class MonInfluxConnectorMiddleSql : MonInfluxMiddleSql
    {
        public MonInfluxConnectorMiddleSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy, MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys, IEnumerable<string> fields) : base(@params, continuePoint, database,
            retentionPolicy, measurement, keys, fields)
        {
        }
    }

    /// <summary>
    /// The time filter and the Left stage come from MonInfluxLeftSql; this constructor only
    /// forwards its arguments.
    /// </summary>
    public sealed class MonInfluxConnectorLeftSql : MonInfluxLeftSql
    {
        public MonInfluxConnectorLeftSql(MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy, MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys, IEnumerable<string> fields) : base(@params, continuePoint, database,
            retentionPolicy, measurement, keys, fields)
        {
        }
    }

    public sealed class MonInfluxConnectorRightSql : MonInfluxRightSql
    {
        public MonInfluxConnectorRightSql(MonReadHistoryParameters @params,
            MonHistoryContinuePoint continuePoint, MonInfluxQlIdentifier database, MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement, HashSet<MonInfluxConnectorTagAddressKey> keys, IEnumerable<string> fields) :
            base(@params, continuePoint, database, retentionPolicy, measurement, keys, fields)
        {
        }
    }
}
