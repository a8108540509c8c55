using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// Settings that a time-series database store address shares with its prototype.
    /// </summary>
    public interface IMonCommonTimeSeriesDbStoreAddress : IMonCommonStoreAddress
    {
    }
}
