using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// A store provider that writes into a PostgreSQL database.
    /// </summary>
    public interface IMonPgsqlStoreProvider : IMonStandardSqlStoreProvider, IMonCommonPgsqlStoreProvider
    {
    }
}
