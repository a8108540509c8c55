using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Localization;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// Implementation of an opcUaClient address referencing tags by an ID of type <see cref="System.Guid"/>.
    /// </summary>
    public sealed partial class MonOpcUaClientGuidDataAddress :
        MonOpcUaClientDataAddress<MonOpcUaClientGuidDataAddressPrototype>, IMonOpcUaClientGuidDataAddress
    {
        [MonAspectSettings(RelatedProperties = new[] {"Address"})]
        private Guid _address;

        /// <inheritdoc/>
        public override MonOpcUaClientGuidDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonOpcUaClientGuidDataAddressPrototype(this, settings);
        }

        public override int CompareTo(IMonDataAddressBase other)
        {
            // The base comparison decides first; the GUID and the data type only break ties.
            var result = base.CompareTo(other);
            if (result != 0)
                return result;

            // If the other address is not a GUID address, the base result, zero here, is returned.
            var address = other as IMonOpcUaClientGuidDataAddress;
            if (address == null)
                return result;

            // Guid.CompareTo gives a fixed order that does not depend on culture.
            result = this.Address.CompareTo(address.Address);
            if (result != 0)
                return result;

            // Data type names are compared case-insensitively, so names that differ only in case
            // sort as equal.
            return String.Compare(
                this.DataType.Name, address.DataType.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc/>
        public override MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType
        {
            get { return MonOpcUaClientDataAddressSortOrder.Guid; }
        }

        public const string ADDRESS_DISPLAY_NAME = "Address";

        /// <summary>
        /// Provides access to the address of the referenced remote OpcUaClient system object.
        /// </summary>
        [MonModelMember]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName(ADDRESS_DISPLAY_NAME)]
        [DisplayNameResource(typeof (LocalizationResources), "OpcUaClient_MonGuidTagAddress_Address_DisplayName",
            Key = ADDRESS_DISPLAY_NAME)]
        public Guid Address
        {
            get { return this._address; }
            // Setting the address needs an open transaction; undo/redo recording is optional.
            [MonTransactionRequired]
            [UndoRedoTransactionBehavior(MonTransactionBehaviors.Optional)]
            set { this._address = value; }
        }

        /// <summary>
        /// Creates the address with the data type by default; the prototype then sets the type and
        /// the values it carries.
        /// </summary>
        internal MonOpcUaClientGuidDataAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonOpcUaClientDataAddressUtils.DefaultDatatype, options)
        {
        }

        /// <summary>
        /// Restores the address from its stored stamp and data type.
        /// </summary>
        private MonOpcUaClientGuidDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }
    }
}
