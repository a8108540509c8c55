/*
 * Describes an Influx store address of the hash kind. GetKnownPrototype returns a new prototype
 * built from this address through the prototype's internal copy constructor. The instance
 * constructor is called by that prototype's CreateObject. The stamp constructor rebuilds an
 * address from a stamp.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    public sealed class MonInfluxStoreHashAddress : MonTimeSeriesDbHashAddress<MonInfluxStoreHashAddressPrototype>, IMonInfluxStoreAddress
    {
        public override MonInfluxStoreHashAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonInfluxStoreHashAddressPrototype(this, settings);
        }

        #region Instance Constructor

        /// <summary>
        /// This constructor is internal, so outside the assembly a hash address is created through
        /// its prototype rather than directly.
        /// </summary>
        internal MonInfluxStoreHashAddress(IMonContext context, MonInstanceOptions options) :
                    base(context, options)
        {
        }

        #endregion Instance Constructor

        #region Stamp Constructor

        internal MonInfluxStoreHashAddress(MonObjectStamp stamp) :
                    base(stamp)
        {
        }

        #endregion Stamp Constructor

    }
}
