using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// One tag of a series on a PostgreSQL connector; its value is compared as text or as a number.
    /// </summary>
    public sealed class MonPgsqlTagPair : MonConnectorTagPair
    {
        public MonPgsqlTagPair(string tagKey, string tagValue, MonDatabaseConnectorTupleDataType tupleType)
            : base(tagKey, tagValue, tupleType)
        {
        }
    }
}
