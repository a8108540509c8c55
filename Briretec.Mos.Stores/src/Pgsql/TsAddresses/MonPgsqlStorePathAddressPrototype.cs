/*
 * Prototype that creates Pgsql store path addresses in the same way as the hash prototype.
 * CreateObject makes the address from the owner series' context and options and registers it on
 * that series through SetStoreAddressCore. The public constructor starts without child prototypes.
 * The internal one copies from an existing address and is the one GetKnownPrototype calls.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Common.Addresses;
using System;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    public sealed partial class MonPgsqlStorePathAddressPrototype :
        MonTimeSeriesDbStorePathAddressPrototype<MonPgsqlStorePathAddress>, IMonPgsqlStoreAddressPrototype
    {
        #region .  Ctors .
        public MonPgsqlStorePathAddressPrototype(MonPrototypeSettings settings) :
            base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }
        #endregion


        #region .  Overriden members .
        protected override MonPgsqlStorePathAddress CreateObject(
            MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonPgsqlStorePathAddress(
                owner.Context, options);
            owner.SetStoreAddressCore(result);
            return result;
        }

        internal MonPgsqlStorePathAddressPrototype(MonPgsqlStorePathAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        { }
        #endregion
    }
}
