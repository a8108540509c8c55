/*
 * Serializable prototype that recreates an Oracle path store address on a time series. Unlike the
 * custom and hash prototypes, it has no public settings-only constructor, so it is obtained only
 * from an existing address or through Json.NET. CreateObject builds the address and registers it
 * on the owning series.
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
    public sealed partial class MonOracleStorePathAddressPrototype
        : MonTimeSeriesDbStorePathAddressPrototype<MonOracleStorePathAddress>
        , IMonOracleAddressPrototype
    {
        /// <summary>
        /// Reached through MonOracleStorePathAddress.GetKnownPrototype.
        /// </summary>
        internal MonOracleStorePathAddressPrototype(
            MonOracleStorePathAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        [JsonConstructor]
        private MonOracleStorePathAddressPrototype(
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonOracleStorePathAddress CreateObject(
            TimeSeries.MonTimeSeries owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            // The address takes its context from the owning series.
            var result = new MonOracleStorePathAddress(owner.Context, options);

            // Registers the address on the series before returning it.
            owner.SetStoreAddressCore(result);

            return result;
        }
    }
}
