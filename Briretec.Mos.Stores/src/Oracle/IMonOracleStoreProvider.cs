using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Oracle
{
    /// <summary>
    /// A store provider that writes into a Oracle database.
    /// </summary>
    public interface IMonOracleStoreProvider : IMonStandardSqlStoreProvider, IMonCommonOracleStoreProvider
    {
    }
}
