/*
 * Oracle-tagged path-based store address for a time series, adding only the IMonOracleAddress
 * marker to the shared time-series DB path address. It is built from a context or a stamp and
 * converts itself into the matching prototype.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;
using PostSharp.Patterns.Model;
using System.Net.Http;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    [Publish]
    public sealed partial class MonOracleStorePathAddress
        : MonTimeSeriesDbStorePathAddress<MonOracleStorePathAddressPrototype>
        , IMonOracleAddress
    {
        /// <summary>
        /// Called by the prototype's CreateObject with the owning series' context.
        /// </summary>
        internal MonOracleStorePathAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonOracleStorePathAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        /// <summary>
        /// A new prototype is made on each call, carrying the supplied settings.
        /// </summary>
        public override MonOracleStorePathAddressPrototype GetKnownPrototype(
            MonPrototypeSettings settings) =>
            new MonOracleStorePathAddressPrototype(this, settings);
    }
}
