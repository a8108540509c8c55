using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.MsSql
{
    /// <summary>
    /// A store provider that writes into a MS SQL Server database.
    /// </summary>
    public interface IMonMsSqlStoreProvider : IMonStandardSqlStoreProvider, IMonCommonMsSqlStoreProvider
    {
    }
}
