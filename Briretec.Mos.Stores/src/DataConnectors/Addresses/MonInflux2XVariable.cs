/*
 * Variable address for the Influx2X connector type. Its prototype is a
 * MonInflux2XVariablePrototype built from this address and the given settings.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonInflux2XVariable : MonVariableAddress<MonInflux2XVariablePrototype>, IMonInflux2XVariable
    {
        /// <summary>
        /// Creates a new prototype from this address with the settings passed in.
        /// </summary>
        public override MonInflux2XVariablePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonInflux2XVariablePrototype(this, settings);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;

        public MonInflux2XVariable(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options) { }

        /// <summary>
        /// This protected constructor takes an object stamp instead of a context and options.
        /// </summary>
        protected MonInflux2XVariable(MonObjectStamp stamp, MonDataType dataType) : base(stamp,
            dataType) { }
    }
}
