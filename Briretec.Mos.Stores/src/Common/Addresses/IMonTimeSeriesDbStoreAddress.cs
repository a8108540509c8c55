using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// The place in a time-series database where a time series is written.
    /// </summary>
    public interface IMonTimeSeriesDbStoreAddress : IMonStoreAddress, IMonCommonTimeSeriesDbStoreAddress
    {
    }
}
