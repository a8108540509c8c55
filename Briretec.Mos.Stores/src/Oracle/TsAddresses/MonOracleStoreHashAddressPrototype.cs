/*
 * Serializable prototype that recreates an Oracle hash store address on a time series. It can be
 * defined from settings, captured from an existing address, or restored by Json.NET. CreateObject
 * constructs the address in the owning series' context and registers it on that series through
 * SetStoreAddressCore before returning it.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using TimeSeries = Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;
using System;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    [Publish]
    public sealed class MonOracleStoreHashAddressPrototype
        : MonTimeSeriesDbHashAddressPrototype<MonOracleStoreHashAddress>
        , IMonOracleAddressPrototype
    {
        /// <summary>
        /// A newly defined hash prototype starts with an empty child list. Array.Empty returns a
        /// shared empty array, so no allocation is made for each prototype.
        /// </summary>
        public MonOracleStoreHashAddressPrototype(
            MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        /// <summary>
        /// Captures an existing hash address; copying is left to the base class.
        /// </summary>
        internal MonOracleStoreHashAddressPrototype(
            MonOracleStoreHashAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        /// <summary>
        /// Used by Json.NET; the child prototypes come from the serialized data.
        /// </summary>
        [JsonConstructor]
        private MonOracleStoreHashAddressPrototype(
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonOracleStoreHashAddress CreateObject(
            TimeSeries.MonTimeSeries owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            // The address takes its context from the owning series.
            var result = new MonOracleStoreHashAddress(owner.Context, options);

            // Registers the address on the series before returning it.
            owner.SetStoreAddressCore(result);

            return result;
        }
    }
}
