/*
 * Standard SQL store provider with an added data source string for the MS SQL variant.
 */
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Stores.MsSql
{
    public interface IMonCommonMsSqlStoreProvider : IMonCommonStandardSqlStoreProvider
    {
        string DataSource { get; set; }
    }
}
