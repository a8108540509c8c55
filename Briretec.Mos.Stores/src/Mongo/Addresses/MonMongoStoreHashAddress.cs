/*
 * Defines a Mongo store address with no settings of its own, shown as the fixed marker {Hash}. Any
 * two such addresses compare equal. Ordering therefore only separates them from other address
 * kinds, through the base comparison.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public sealed partial class MonMongoStoreHashAddress : MonMongoStoreAddress<MonMongoStoreHashAddressPrototype>
    {
        internal MonMongoStoreHashAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonMongoStoreHashAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        public const string UNIQUE_ADDRESS_MARKER = "{Hash}";

        /// <summary>
        /// Changes to child items are refused with NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(
            object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) =>
            throw new NotSupportedException();

        public override MonMongoStoreHashAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) =>
            new MonMongoStoreHashAddressPrototype(this, settings);

        /// <summary>
        /// Returns 0 for every pair of hash addresses, since they have no key to order by.
        /// </summary>
        public override int CompareTo(IMonStoreAddress other) =>
            other is MonMongoStoreHashAddress ? 0 : base.CompareTo(other);

        public override string DisplayText => UNIQUE_ADDRESS_MARKER;

        public override string SortingString => "MonMongoStoreHashAddress";
    }
}
