using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.MySql
{
    /// <summary>
    /// A store provider that writes into a MySQL database.
    /// </summary>
    public interface IMonMySqlStoreProvider : IMonStandardSqlStoreProvider, IMonCommonMySqlStoreProvider
    {
    }
}
