using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.MsSql
{
    /// <summary>
    /// The prototype of a MS SQL Server store provider.
    /// </summary>
    public interface IMonMsSqlStoreProviderPrototype : IMonStandardSqlStoreProviderPrototype, IMonCommonMsSqlStoreProvider
    {
    }
}
