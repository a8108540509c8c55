using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    /// <summary>
    /// The store address of a time series in a MongoDB store.
    /// </summary>
    public interface IMonMongoStoreAddress : IMonStoreAddress
    {
    }
}
