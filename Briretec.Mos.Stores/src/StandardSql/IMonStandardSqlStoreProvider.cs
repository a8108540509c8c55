using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.StandardSql
{
    /// <summary>
    /// A store provider that writes into the tables of a SQL database.
    /// </summary>
    public interface IMonStandardSqlStoreProvider : IMonTagsetStoreProvider, IMonCommonStandardSqlStoreProvider
    {
    }
}
