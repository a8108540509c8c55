/*
 * Prototype that creates Pgsql store hash addresses. CreateObject builds a new address in the
 * owner series' context, then attaches it to that series through SetStoreAddressCore before
 * returning it. The public constructor starts with no child prototypes, the private JSON
 * constructor restores them during deserialization, and the internal constructor copies from an
 * existing address.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    public sealed class MonPgsqlStoreHashAddressPrototype :
        MonTimeSeriesDbHashAddressPrototype<MonPgsqlStoreHashAddress>, IMonPgsqlStoreAddressPrototype
    {
        #region .  Ctors .
        public MonPgsqlStoreHashAddressPrototype(MonPrototypeSettings settings) :
            base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        [JsonConstructor] // for serialization
        private MonPgsqlStoreHashAddressPrototype(IMonObjectPrototype[] childPrototypes,
                                                  MonPrototypeSettings settings) :
            base(childPrototypes, settings)
        {
        }
        #endregion


        #region .  Overriden members .
        protected override MonPgsqlStoreHashAddress CreateObject(
            MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonPgsqlStoreHashAddress(owner.Context, options);
            // The address is attached to its owner before it is returned, so the caller receives
            // an object that is already bound to that series.
            owner.SetStoreAddressCore(result);
            return result;
        }

        internal MonPgsqlStoreHashAddressPrototype(MonPgsqlStoreHashAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        { }
        #endregion
    }
}
