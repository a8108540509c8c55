/*
 * Defines the tuple type owned by an Influx connector tag address, built either from a context or
 * from an id and stamp. GetKnownPrototype wraps it in a
 * MonInfluxConnectorTagAddressTuplePrototype, and the tuple type cannot be edited.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// <para lang="en">Influx connector tuple address</para>
    /// <para lang="tr">Influx connector tuple veri adresi</para>
    /// </summary>
    public sealed class MonInfluxConnectorTagAddressTuple : MonDatabaseConnectorTagAddressTuple<MonInfluxConnectorTagAddress, MonInfluxConnectorTagAddressTuplePrototype>,
                                                             IMonCommonInfluxConnectorTagAddressTuple
    {
        /// <summary>
        /// Makes a tuple from a context, id and options, and the address's GetTupleInstance calls
        /// it.
        /// </summary>
        internal MonInfluxConnectorTagAddressTuple(IMonContext context, MonUidId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Private constructor that rebuilds a tuple from an id and a stamp.
        /// </summary>
        private MonInfluxConnectorTagAddressTuple(MonUidId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        /// <inheritdoc />
        public override MonInfluxConnectorTagAddressTuplePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // The prototype takes this tuple and the given settings.
            return new MonInfluxConnectorTagAddressTuplePrototype(this, settings);

        }

        /// <inheritdoc />
        public override bool CanEditTupleType => false;
    }
}
