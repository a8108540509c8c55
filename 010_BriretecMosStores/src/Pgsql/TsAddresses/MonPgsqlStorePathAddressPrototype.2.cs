using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    /// <summary>
    /// Prototype for a time-series path address stored in PostgreSQL; it creates the address and
    /// attaches it to its owning series.
    /// </summary>
    public sealed class MonPgsqlStorePathAddressPrototype : MonTimeSeriesDbStorePathAddressPrototype<MonPgsqlStorePathAddress>, IMonPgsqlStoreAddressPrototype
    {
        public MonPgsqlStorePathAddressPrototype(MonPrototypeSettings settings)
            : base(new IMonObjectPrototype[0], settings)
        {
        }



        internal MonPgsqlStorePathAddressPrototype(MonPgsqlStorePathAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }



        /// <summary>
        /// Used by Newtonsoft.Json when deserializing, so the child prototypes come from the
        /// serialized data rather than an empty array.
        /// </summary>
        [JsonConstructor]
        MonPgsqlStorePathAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }



        protected override MonPgsqlStorePathAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var storeAddress = new MonPgsqlStorePathAddress(owner.Context, options);
            // The new address is registered on the owner before it is returned, so the series
            // already points at it when the caller gets it.
            owner.SetStoreAddressCore(storeAddress);

            return storeAddress;
        }
    }
}
