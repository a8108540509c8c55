/*
 * Oracle-tagged custom store address for a time series, adding only the IMonOracleAddress marker
 * to the shared time-series DB custom address. It can be built from a context or restored from a
 * stamp, and GetKnownPrototype wraps it in a matching prototype.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;
using PostSharp.Patterns.Model;
using System.Net.Http;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    [Publish]
    public sealed partial class MonOracleStoreCustomAddress 
        : MonTimeSeriesDbStoreCustomAddress<MonOracleStoreCustomAddressPrototype>
        , IMonOracleAddress
    {
        /// <summary>
        /// Called by the prototype's CreateObject with the owning series' context.
        /// </summary>
        internal MonOracleStoreCustomAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonOracleStoreCustomAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        /// <summary>
        /// A new prototype is made on each call, carrying the supplied settings.
        /// </summary>
        public override MonOracleStoreCustomAddressPrototype GetKnownPrototype(
            MonPrototypeSettings settings) =>
            new MonOracleStoreCustomAddressPrototype(this, settings);
    }
}
