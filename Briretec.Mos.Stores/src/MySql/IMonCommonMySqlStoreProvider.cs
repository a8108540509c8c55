using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.MySql
{
    /// <summary>
    /// Settings that a MySQL store provider shares with its prototype.
    /// </summary>
    public interface IMonCommonMySqlStoreProvider : IMonCommonStandardSqlStoreProvider
    {
    }
}
