using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    /// <summary>
    /// The store address of a time series in a PostgreSQL store.
    /// </summary>
    public interface IMonPgsqlStoreAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
