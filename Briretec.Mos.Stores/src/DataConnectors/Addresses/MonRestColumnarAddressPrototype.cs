/*
 * A snapshot of a REST columnar address that recreates it on a tag, mirroring the Postgres
 * columnar prototype. It is built from a live address or from JSON, and CreateObject builds a
 * fresh MonRestColumnarAddress in the owner's context and attaches it to the owner.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonRestColumnarAddressPrototype : MonColumnarAddressPrototype<MonRestColumnarAddress>,
        IMonRestColumnarAddressPrototype
    {
        public MonRestColumnarAddressPrototype(MonRestColumnarAddress original, MonPrototypeSettings settings) : base(original,
            settings)
        {
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor on deserialisation, matching parameters to JSON
        /// properties by name.
        /// </summary>
        [JsonConstructor]
        public MonRestColumnarAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) : base(childPrototypes, settings, dataType) 
        {
        }

        protected override MonRestColumnarAddress CreateObject(MonTag owner, MonSingleId newId,
            MonInstanceOptions options)
        {
            // The new address starts with MonRestColumnarAddress.DefaultDataType, while the
            // prototype's stored DataType goes to the owner through SetDataAddressCore instead.
            var result = new MonRestColumnarAddress(owner.Context, MonRestColumnarAddress.DefaultDataType, options);
            owner.SetDataAddressCore(result, DataType);

            return result;
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Rest;
    }
}
