using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// The prototype of a PostgreSQL connector.
    /// </summary>
    public interface IMonPgsqlConnectorPrototype : IMonDataBaseConnectorPrototype, IMonCommonPgsqlConnector
    {
    }
}
