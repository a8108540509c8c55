/*
 * An editable model of a connector variable address. The constructor copies the identifier from a
 * prototype. GetAddress returns the connector's default variable prototype from
 * MonColumnarAddressModel.TakeTypedDefaults, with its identifier, data type and qualifier
 * overwritten by the model's values.
 */
using System;
using ReactiveUI;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    /// <summary>
    ///     Base Address Model for Connectors that provide a DataAddress
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.VariableAddressProperties),
        nameof(MonConnectorMetadata.VariableAddressPropertiesOrder))]
    public class MonVariableAddressModel : MonSpecificConnectorAddressModel, IMonCommonVariableAddress
    {
        public MonVariableAddressModel(IMonVariableAddressPrototype source) : base(source)
        {
            // Rejects a null prototype before Ident is read from it.
            if (source == null) throw new ArgumentNullException(nameof(source));

            this.Ident = source.Ident;
        }

        private string _ident;

        public override IMonConnectorAddressPrototype GetAddress()
        {
            // Only the variable default is used and the other outputs are discarded; an unhandled
            // connector type throws here.
            MonColumnarAddressModel.TakeTypedDefaults(this.ConnectorType, MonPrototypeSettings.Deep, out var defaultColumnar, out var defaultVariable, out var jsonPathDataAddressPrototype, out var xmlPathDataAddressPrototype);

            defaultVariable.Ident = this.Ident;
            defaultVariable.DataType = this.DataType;
            defaultVariable.Qualifier = this.Qualifier;

            return defaultVariable;
        }


        public string Ident
        {
            get => this._ident;
            set => this.RaiseAndSetIfChanged(ref this._ident, value);
        }
    }
}
