/*
 * Captures an ODBC columnar address as a serializable prototype and recreates addresses from it on
 * a tag. It can be built from a live address or deserialized from JSON. It also declares itself a
 * history address prototype, so it can be used where such prototypes are expected.
 */
using Newtonsoft.Json;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;


namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonOdbcColumnarAddressPrototype
        : MonColumnarAddressPrototype<MonOdbcColumnarAddress>
        , IMonOdbcColumnarAddressPrototype
        , IMonHistoryAddressPrototype

    {
        public MonOdbcColumnarAddressPrototype(MonOdbcColumnarAddress original, MonPrototypeSettings settings)
        : base(original, settings)
        {
        }
        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing and matches the serialized
        /// properties to these parameters by name.
        /// </summary>
        [JsonConstructor]
        public MonOdbcColumnarAddressPrototype(
            IMonObjectPrototype[] childPrototypes, 
            MonPrototypeSettings settings,
            MonDataType dataType
            )
            : base( childPrototypes,  settings, dataType)
        {
        }
        /// <summary>
        /// The address is built in the owner's context and attached through SetDataAddressCore
        /// before it is returned, so callers receive an address already bound to its tag.
        /// Construction uses the shared default data type of the set address, while this
        /// prototype's DataType is the one handed to the owner.
        /// </summary>
        protected override MonOdbcColumnarAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonOdbcColumnarAddress(owner.Context, MonAbstractSetAddress<MonOdbcColumnarAddressPrototype>.DefaultDataType, options);
            owner.SetDataAddressCore(result, this.DataType);
            return result;
        }    
        public override MonConnectorType ConnectorType
        {
            get
            {
                return MonConnectorType.Odbc;
            }
        }     
        
    }
}
