using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    /// <summary>
    /// Represents the influx custom store address, which address any custom data path.
    /// </summary>
    public sealed class MonInfluxStoreCustomAddress : MonTimeSeriesDbStoreCustomAddress<MonInfluxStoreCustomAddressPrototype>, IMonInfluxStoreAddress
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MonInfluxStoreCustomAddress"/> class.
        /// </summary>
        /// <param name="context">The context.</param><param name="options">The options.</param>
        internal MonInfluxStoreCustomAddress(IMonContext context, [CanBeNull] MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MonInfluxStoreCustomAddress"/> class during the deserialization.
        /// </summary>
        /// <param name="stamp">The stamp used during the deserialization.</param>
        protected MonInfluxStoreCustomAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        /// <summary>
        /// Gets the prototype for this object in the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// The <see cref="MonInfluxStoreCustomAddressPrototype"/>.
        /// </returns>
        public override MonInfluxStoreCustomAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype snapshot of this address, so later edits to the
            // prototype do not change this instance until a new object is created from it.
            return new MonInfluxStoreCustomAddressPrototype(this, settings);
        }
    }
}
