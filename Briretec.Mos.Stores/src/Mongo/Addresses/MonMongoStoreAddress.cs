/*
 * Abstract base for Mongo store addresses that only passes construction to the generic store
 * address base, either from a context with instance options or from an object stamp.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    /// <summary>
    /// TPrototype is limited to Mongo address prototypes.
    /// </summary>
    public abstract class MonMongoStoreAddress<TPrototype> : MonStoreAddress<TPrototype>, IMonMongoStoreAddress
        where TPrototype : IMonMongoStoreAddressPrototype
    {
        #region Constructors

        protected MonMongoStoreAddress(IMonContext context, MonInstanceOptions options) : base(context, options)
        {
        }

        protected MonMongoStoreAddress(MonObjectStamp stamp) : base(stamp)
        {
        }

        #endregion
    }
}
