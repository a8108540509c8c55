/*
 * Defines the REST kind of variable address. It reports the Rest connector type and snapshots
 * itself into a MonRestVariablePrototype through GetKnownPrototype. Both constructors pass
 * straight to the variable-address base: one creates a fresh instance in a context, the other
 * rebuilds from an object stamp.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Newtonsoft.Json;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    [MonInherited]
    [TrackingConstructionAdvice]
    public class MonRestVariable : MonVariableAddress<MonRestVariablePrototype>, IMonRestVariable
    {
        public override MonRestVariablePrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonRestVariablePrototype(this, settings);

        public override MonConnectorType ConnectorType => MonConnectorType.Rest;

        public MonRestVariable(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        public MonRestVariable(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }
    }
}
