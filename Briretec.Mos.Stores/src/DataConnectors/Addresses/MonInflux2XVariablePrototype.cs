/*
 * Prototype for an Influx2X variable address. It can be built from a live variable or rebuilt from
 * JSON, and it recreates the variable on a tag. The connector type is fixed as Influx2X.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    #region MonInflux2XVariablePrototype Definition

    public class MonInflux2XVariablePrototype : MonVariableAddressPrototype<MonInflux2XVariable>,
        IMonInflux2XVariablePrototype
    {
        public MonInflux2XVariablePrototype(MonInflux2XVariable original, MonPrototypeSettings settings) : base(
            original, settings)
        {
        }

        /// <summary>
        /// Used when deserialising. It takes child prototypes, settings and the data type; the
        /// Ident value is then supplied through the base prototype's settable property.
        /// </summary>
        [JsonConstructor]
        public MonInflux2XVariablePrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) : base(childPrototypes, settings,
            dataType)
        {
        }

        /// <summary>
        /// Builds the variable in the owner's context using the prototype's DataType, and attaches
        /// it to the tag through SetDataAddressCore before returning it.
        /// </summary>
        protected override MonInflux2XVariable CreateObject(MonTag owner, MonSingleId newId,
            MonInstanceOptions options)
        {
            var addr = new MonInflux2XVariable(owner.Context, DataType, options);
            owner.SetDataAddressCore(addr, DataType);
            return addr;
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
    }

    #endregion
}
