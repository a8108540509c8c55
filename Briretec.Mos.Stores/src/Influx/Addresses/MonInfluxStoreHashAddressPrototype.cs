/*
 * Defines the prototype for a hash-kind Influx store address. The public constructor starts with
 * an empty child-prototype array. The copy constructor captures an existing address, and the JSON
 * constructor restores the child prototypes that were saved. CreateObject creates the address in
 * the owner's context and sets it as the owner's store address, in that order, before returning
 * it.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    public sealed class MonInfluxStoreHashAddressPrototype : MonTimeSeriesDbHashAddressPrototype<MonInfluxStoreHashAddress>, IMonInfluxStoreAddressPrototype
    {
        /// <summary>
        /// Creates a new instance of the MonInfluxStoreHashAddressPrototype class.
        /// </summary>
        /// <param name="settings">
        /// Settings to control prototype behavior.
        /// </param>
        /// <remarks>
        /// This constructor is used when creating new MonInfluxStoreHashAddressPrototype instances.
        /// </remarks>
        public MonInfluxStoreHashAddressPrototype(MonPrototypeSettings settings) :
                    base(new IMonObjectPrototype[0],
                            settings)
        {

        }

        #region Copy Constructors

        /// <summary>
        /// MonInfluxStoreHashAddress.GetKnownPrototype calls this copy constructor, passing itself
        /// as the original.
        /// </summary>
        internal MonInfluxStoreHashAddressPrototype(MonInfluxStoreHashAddress original, MonPrototypeSettings settings) :
                    base(original,
                        settings)
        {

        }

        #endregion Copy Constructors

        #region Serialization Constructors

        /// <summary>
        /// Newtonsoft.Json uses this private constructor during deserialization. It binds the saved
        /// child prototypes and settings by parameter name.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonInfluxStoreHashAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : 
                    base(childPrototypes, 
                    settings)
        {
        }


        #endregion Serialization Constructors

        /// <summary>
        /// The options are passed through to the new address unchanged.
        /// </summary>
        protected override MonInfluxStoreHashAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var address = new MonInfluxStoreHashAddress(owner.Context, options);

            // The new address is registered on the owning time series before it is returned. A
            // prototype therefore yields an address that is already attached.
            owner.SetStoreAddressCore(address);

            return address;
        }
    }
}
