/*
 * Defines the prototype for a custom Influx store address. It can be created from settings alone,
 * copied from an existing address, or rebuilt by Newtonsoft.Json from child prototypes and
 * settings. CreateObject turns the prototype into a live address in the owner's context and
 * attaches it to the owning time series.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    public sealed class MonInfluxStoreCustomAddressPrototype : MonTimeSeriesDbStoreCustomAddressPrototype<MonInfluxStoreCustomAddress>, IMonInfluxStoreAddressPrototype
    {
        public MonInfluxStoreCustomAddressPrototype(MonPrototypeSettings settings)
            : base(settings)
        {

        }

        #region Copy Constructors

        /// <summary>
        /// The copy constructor is used by an existing custom address to produce its prototype.
        /// </summary>
        internal MonInfluxStoreCustomAddressPrototype(MonInfluxStoreCustomAddress original, MonPrototypeSettings settings)
                    : base(original, settings)
        {

        }

        #endregion Copy Constructors

        #region Serialization Constructors

        /// <summary>
        /// Newtonsoft.Json calls this private constructor during deserialization. It matches the
        /// parameters to JSON properties by name.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonInfluxStoreCustomAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes,
                    settings)
        {
        }


        #endregion Serialization Constructors

        protected override MonInfluxStoreCustomAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var address = new MonInfluxStoreCustomAddress(owner.Context, options);

            // The address is attached to the owning time series before it is returned. The caller
            // therefore gets an address that is already the owner's store address.
            owner.SetStoreAddressCore(address);

            return address;
        }
    }
}
