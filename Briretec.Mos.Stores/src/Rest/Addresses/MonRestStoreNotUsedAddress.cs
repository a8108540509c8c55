using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Rest.Addresses
{
    /// <summary>
    /// The store address of a time series on a REST store. The store's message script decides
    /// what is sent, so the address holds nothing; all such addresses are alike.
    /// </summary>
    public sealed class MonRestStoreNotUsedAddress : MonStoreAddress<MonRestStoreNotUsedAddressPrototype>
    {
        public const string NOT_USED_ADDRESS_MARKER = "{NotUsed}";

        internal MonRestStoreNotUsedAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonRestStoreNotUsedAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        public override MonRestStoreNotUsedAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestStoreNotUsedAddressPrototype(this, settings);
        }

        public override string DisplayText => NOT_USED_ADDRESS_MARKER;

        public override string SortingString => GetType().Name;
    }
}
