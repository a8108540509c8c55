using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// The prototype of a time-series database store address.
    /// </summary>
    public interface IMonTimeSeriesDbStoreAddressPrototype : IMonStoreAddressPrototype, IMonCommonTimeSeriesDbStoreAddress
    {
    }
}
