using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MySql.TsAddresses
{
    /// <summary>
    /// The store address of a time series in a MySQL store.
    /// </summary>
    public interface IMonMySqlStoreAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
