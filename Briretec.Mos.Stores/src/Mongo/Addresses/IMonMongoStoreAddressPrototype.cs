using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    /// <summary>
    /// The prototype of a store address of a MongoDB store.
    /// </summary>
    public interface IMonMongoStoreAddressPrototype : IMonStoreAddressPrototype
    {
    }
}
