using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// The prototype of a PostgreSQL store provider.
    /// </summary>
    public interface IMonPgsqlStoreProviderPrototype : IMonStandardSqlStoreProviderPrototype, IMonCommonPgsqlStoreProvider
    {
    }
}
