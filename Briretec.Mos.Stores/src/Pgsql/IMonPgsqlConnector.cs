using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// A legacy connector to a PostgreSQL database.
    /// </summary>
    public interface IMonPgsqlConnector : IMonDatabaseConnector, IMonCommonPgsqlConnector
    {
    }
}
