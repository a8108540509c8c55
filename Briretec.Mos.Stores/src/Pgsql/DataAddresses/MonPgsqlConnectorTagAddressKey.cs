using System.Collections.Generic;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// The tag set that names a series on a PostgreSQL connector.
    /// </summary>
    public sealed class MonPgsqlConnectorTagAddressKey : MonConnectorTagAddressKey<MonPgsqlTagPair>
    {
        public MonPgsqlConnectorTagAddressKey(IEnumerable<IMonCommonDatabaseConnectorTagAddressTuple> tuples)
            : base(tuples)
        {
        }

        public MonPgsqlConnectorTagAddressKey(IEnumerable<MonPgsqlTagPair> pairs)
            : base(pairs)
        {
        }

        public override MonPgsqlTagPair GetTagPair(IMonCommonDatabaseConnectorTagAddressTuple tuple)
        {
            return new MonPgsqlTagPair(tuple.TagKey, tuple.TagValue, tuple.TupleType);
        }
    }
}
