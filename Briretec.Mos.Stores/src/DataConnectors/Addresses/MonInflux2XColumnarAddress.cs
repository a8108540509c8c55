/*
 * Provides the concrete columnar address for the Influx2X connector type. It inherits all columnar
 * behaviour and adds only its connector type and the way its prototype is rebuilt from the current
 * instance.
 */
using PostSharp.Aspects;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    [MonObjectAspectSettings(PrototypeTypes = new[]
    { typeof(MonInflux2XColumnarAddressPrototype) },
          RelatedProperties = new[] { "Location", "TagKeyName" })]
    public class MonInflux2XColumnarAddress : MonColumnarAddress<MonInflux2XColumnarAddressPrototype>,
        IMonInflux2XColumnarAddress
    {
        #region create
        // Internal, so only code in this assembly can create new instances from a context.
        internal MonInflux2XColumnarAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        // Rebuilds an instance from a stamp and is reachable only from derived types.
        protected MonInflux2XColumnarAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }
        #endregion
        #region recreate

        public override MonInflux2XColumnarAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call returns a new prototype built from this address and the given settings.
            return new MonInflux2XColumnarAddressPrototype(this, settings);
        }

        #endregion
        #region pushing model

        #region kind
        public override MonConnectorType ConnectorType
        {
            // This constant is the only connector-specific value this class adds to the inherited
            // behaviour.
            get { return MonConnectorType.Influx2X; }
        }
        #endregion

        #endregion
    }
}
