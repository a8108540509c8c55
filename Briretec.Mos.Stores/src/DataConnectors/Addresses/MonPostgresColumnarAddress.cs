/*
 * A columnar tag address bound to the Postgres connector. It can be built in a context or from an
 * object stamp, and produces a matching prototype that captures it.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPostgresColumnarAddress : MonColumnarAddress<MonPostgresColumnarAddressPrototype>, IMonPostgresColumnarAddress
    {
        /// <summary>
        /// Builds a new address inside a context, while the stamp overload below restores one from
        /// an existing object stamp.
        /// </summary>
        public MonPostgresColumnarAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) :
            base(context, dataType, options)
        {
        }

        public MonPostgresColumnarAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        /// <summary>
        /// The prototype takes this address as its source, and
        /// MonPostgresColumnarAddressPrototype.CreateObject later turns it back into a new address
        /// on a tag.
        /// </summary>
        public override MonPostgresColumnarAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonPostgresColumnarAddressPrototype(this, settings);
        }
    }
}
