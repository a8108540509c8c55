/*
 * Serializable prototype that recreates an Oracle custom store address on a time series. It can
 * start from settings alone, be captured from an existing address, or be restored by Json.NET from
 * child prototypes. CreateObject builds the address in the owning series' context and registers it
 * on that series before returning it.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using TimeSeries = Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    [Publish]
    public sealed class MonOracleStoreCustomAddressPrototype
        : MonTimeSeriesDbStoreCustomAddressPrototype<MonOracleStoreCustomAddress>
        , IMonOracleAddressPrototype
    {
        /// <summary>
        /// Public entry point for defining a new address that is not copied from an existing one.
        /// </summary>
        public MonOracleStoreCustomAddressPrototype(
            MonPrototypeSettings settings)
            : base(settings)
        {
        }

        internal MonOracleStoreCustomAddressPrototype(
            MonOracleStoreCustomAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        /// <summary>
        /// Used by Json.NET; the child prototypes come from the serialized data.
        /// </summary>
        [JsonConstructor]
        private MonOracleStoreCustomAddressPrototype(
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonOracleStoreCustomAddress CreateObject(
            TimeSeries.MonTimeSeries owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            // The address takes its context from the owning series, so it lives in the same
            // context.
            var result = new MonOracleStoreCustomAddress(owner.Context, options);

            // Registers the address on the series before returning, so the caller receives an
            // address that is already attached.
            owner.SetStoreAddressCore(result);

            return result;
        }
    }
}
