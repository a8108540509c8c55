/*
 * Oracle-tagged hash-based store address for a time series, adding only the IMonOracleAddress
 * marker to the shared time-series DB hash address. It is built from a context or a stamp and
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
    public sealed partial class MonOracleStoreHashAddress 
        : MonTimeSeriesDbHashAddress<MonOracleStoreHashAddressPrototype>
        , IMonOracleAddress
    {
        /// <summary>
        /// Called by the prototype's CreateObject with the owning series' context.
        /// </summary>
        internal MonOracleStoreHashAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonOracleStoreHashAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }
   
        /// <summary>
        /// A new prototype is made on each call, carrying the supplied settings.
        /// </summary>
        public override MonOracleStoreHashAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) =>
            new MonOracleStoreHashAddressPrototype(this, settings);        
    }
}
