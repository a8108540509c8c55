using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address of an InfluxDB 2.x connector.
    /// </summary>
    public class MonInflux2XColumnarAddressPrototype : MonColumnarAddressPrototype<MonInflux2XColumnarAddress>,
        IMonInflux2XColumnarAddressPrototype
    {
        public MonInflux2XColumnarAddressPrototype(MonInflux2XColumnarAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        [JsonConstructor]
        public MonInflux2XColumnarAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        protected override MonInflux2XColumnarAddress CreateObject(MonTag owner, MonSingleId newId,
            MonInstanceOptions options)
        {
            // Built with the default data type of the set address, as the other columnar
            // addresses; the prototype's DataType goes to the owner tag.
            var result = new MonInflux2XColumnarAddress(owner.Context, MonInflux2XColumnarAddress.DefaultDataType, options);
            owner.SetDataAddressCore(result, DataType);
            return result;
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
    }
}
