using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.MySql
{
    /// <summary>
    /// The prototype of a MySQL store provider.
    /// </summary>
    public interface IMonMySqlStoreProviderPrototype : IMonStandardSqlStoreProviderPrototype, IMonCommonMySqlStoreProvider
    {
    }
}
