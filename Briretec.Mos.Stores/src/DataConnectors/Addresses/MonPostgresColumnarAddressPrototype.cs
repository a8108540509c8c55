/*
 * A snapshot of a Postgres columnar address that can recreate it on a tag. It is built either from
 * a live address or, through the JSON constructor, from child prototypes, settings and a data
 * type. CreateObject then makes a new address in the owner's context and attaches it to that
 * owner.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPostgresColumnarAddressPrototype : MonColumnarAddressPrototype<MonPostgresColumnarAddress>,
        IMonPostgresColumnarAddressPrototype
    {
        public MonPostgresColumnarAddressPrototype(MonPostgresColumnarAddress original, MonPrototypeSettings settings) :
            base(original, settings)
        {
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserialising, matching its parameters to
        /// JSON properties by name.
        /// </summary>
        [JsonConstructor]
        public MonPostgresColumnarAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) : base(childPrototypes, settings, dataType)
        {
        }

        protected override MonPostgresColumnarAddress CreateObject(MonTag owner, MonSingleId newId,
            MonInstanceOptions options)
        {
            // The address itself is built with the class's default data type, while the owner
            // receives the prototype's own DataType with the address in SetDataAddressCore.
            var result = new MonPostgresColumnarAddress(owner.Context, MonPostgresColumnarAddress.DefaultDataType, options);
            owner.SetDataAddressCore(result, DataType);

            return result;
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;
    }
}
