/*
 * A columnar tag address bound to the Rest connector type. It can be created in a context or from
 * an object stamp, and produces a MonRestColumnarAddressPrototype of itself.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonRestColumnarAddress : MonColumnarAddress<MonRestColumnarAddressPrototype>, IMonRestColumnarAddress
    {
        public MonRestColumnarAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) :
            base(context, dataType, options)
        {
        }

        public MonRestColumnarAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        /// <summary>
        /// Always read-only, unlike the Postgres columnar address, which leaves this property to
        /// its base class.
        /// </summary>
        public override bool IsReadOnly => true;

        public override MonConnectorType ConnectorType => MonConnectorType.Rest;

        public override MonRestColumnarAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestColumnarAddressPrototype(this, settings);
        }
    }
}
