using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// One tag pair of a PostgreSQL connector address.
    /// </summary>
    public interface IMonCommonPgsqlConnectorTagAddressTuple : IMonCommonDatabaseConnectorTagAddressTuple
    {
    }
}
