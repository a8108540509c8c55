/*
 * A snapshot of a Postgres variable address used to recreate it. It is built from a live variable
 * or deserialised from JSON, then creates a new MonPostgresVariable in the owner tag's context and
 * registers it on that tag.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPostgresVariablePrototype : MonVariableAddressPrototype<MonPostgresVariable>,
        IMonPostgresVariablePrototype
    {
        public MonPostgresVariablePrototype(MonPostgresVariable original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserialising the prototype.
        /// </summary>
        [JsonConstructor]
        public MonPostgresVariablePrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) : base(childPrototypes, settings, dataType) 
        {
        }

        protected override MonPostgresVariable CreateObject(MonTag owner, MonSingleId newId,
            MonInstanceOptions options)
        {
            // Unlike the columnar prototypes, the same stored DataType is used both to build the
            // variable and to register it with the owner, so the new variable keeps the
            // prototype's type.
            var dataType = DataType;
            var result = new MonPostgresVariable(owner.Context, dataType, options);
            owner.SetDataAddressCore(result, dataType);

            return result;
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;
    }
}
