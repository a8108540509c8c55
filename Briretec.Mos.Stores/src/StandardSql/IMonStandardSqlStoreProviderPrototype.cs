using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.StandardSql
{
    /// <summary>
    /// The prototype of a SQL store provider.
    /// </summary>
    public interface IMonStandardSqlStoreProviderPrototype : IMonTagsetStoreProviderPrototype, IMonCommonStandardSqlStoreProvider
    {
    }
}
