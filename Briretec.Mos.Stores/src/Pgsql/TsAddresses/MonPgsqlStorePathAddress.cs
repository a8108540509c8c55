/*
 * Sealed Pgsql store path address whose behavior comes from the path address base.
 * GetKnownPrototype produces a MonPgsqlStorePathAddressPrototype copied from this address with the
 * given settings.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    public sealed class MonPgsqlStorePathAddress :
        MonTimeSeriesDbStorePathAddress<MonPgsqlStorePathAddressPrototype>, IMonPgsqlStoreAddress
    {
        #region .  Construction .
        public MonPgsqlStorePathAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        { }

        public MonPgsqlStorePathAddress(MonObjectStamp stamp)
            : base(stamp)
        { }

        public override MonPgsqlStorePathAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonPgsqlStorePathAddressPrototype(this, settings);
        #endregion
    }
}
