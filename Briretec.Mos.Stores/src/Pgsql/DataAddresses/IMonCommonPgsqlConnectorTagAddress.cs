using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// Settings that a PostgreSQL connector address shares with its prototype.
    /// </summary>
    public interface IMonCommonPgsqlConnectorTagAddress : IMonCommonDatabaseConnectorAddress
    {
    }
}
