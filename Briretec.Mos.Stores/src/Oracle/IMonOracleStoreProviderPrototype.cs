using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Oracle
{
    /// <summary>
    /// The prototype of a Oracle store provider.
    /// </summary>
    public interface IMonOracleStoreProviderPrototype : IMonStandardSqlStoreProviderPrototype, IMonCommonOracleStoreProvider
    {
    }
}
