/*
 * Prototype that builds REST variable addresses for tags. It can be constructed from an existing
 * MonRestVariable or, during JSON deserialization, from child prototypes and a data type. When it
 * creates an object, it builds the variable from the owning tag's context and attaches it to that
 * tag as its data address.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonRestVariablePrototype : MonVariableAddressPrototype<MonRestVariable>, IMonRestVariablePrototype
    {
        public MonRestVariablePrototype(MonRestVariable original, MonPrototypeSettings settings) : base(original, settings)
        {
        }
        [JsonConstructor]
        public MonRestVariablePrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : base(childPrototypes, settings, dataType)
        {
        }
        protected override MonRestVariable CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The owner must be a MonTrackingObject with these type arguments, because its Context
            // is needed. Any other tag type makes the cast throw InvalidCastException.
            var res = new MonRestVariable(((MonTrackingObject<MonTextId, IMonTagGroup, MonRuntimeTag, MonTagPrototype>) owner).Context, DataType, options);
            // The new variable is attached to the owner before it is returned.
            owner.SetDataAddressCore(res, DataType);
            return res;
        }

        public override MonConnectorType ConnectorType
        {
            get { return MonConnectorType.Rest; }
        }
    }

}
