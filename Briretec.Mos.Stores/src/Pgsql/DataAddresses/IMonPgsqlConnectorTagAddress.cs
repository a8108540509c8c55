using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// The data address of a tag on a PostgreSQL connector.
    /// </summary>
    public interface IMonPgsqlConnectorTagAddress : IMonDatabaseConnectorAddress, IMonCommonPgsqlConnectorTagAddress
    {
    }
}
