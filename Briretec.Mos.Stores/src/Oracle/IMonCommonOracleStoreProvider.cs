/*
 * Oracle variant of the standard SQL store provider, adding a data source plus TNS admin and
 * wallet locations.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Oracle
{
    public interface IMonCommonOracleStoreProvider : IMonCommonStandardSqlStoreProvider
    {
        string DataSource { get; set; }

        string TnsAdminLocation { get; set; }

        string WalletLocation { get; set; }
    }
}
