/*
 * Sealed Pgsql store hash address that gets its behavior from the hash address base. It adds only
 * constructors and GetKnownPrototype, which wraps this address in a new
 * MonPgsqlStoreHashAddressPrototype built with the given settings.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    public sealed class MonPgsqlStoreHashAddress :
        MonTimeSeriesDbHashAddress<MonPgsqlStoreHashAddressPrototype>, IMonPgsqlStoreAddress
    {
        #region .  Construction .
        public MonPgsqlStoreHashAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        { }

        public MonPgsqlStoreHashAddress(MonObjectStamp stamp)
            : base(stamp)
        { }

        public override MonPgsqlStoreHashAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonPgsqlStoreHashAddressPrototype(this, settings);
        #endregion
    }
}
