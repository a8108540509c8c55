using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// A numeric data address for the OPC UA client driver.
    /// </summary>
    public sealed class MonOpcUaClientNumericDataAddress : MonOpcUaClientDataAddress<MonOpcUaClientNumericDataAddressPrototype>, IMonOpcUaClientNumericDataAddress
    {
        /// <summary>
        /// The display name for the Address property.
        /// </summary>
        public const string ADDRESS_DISPLAY_NAME = "Address";

        /// <inheritdoc/>
        public override MonOpcUaClientNumericDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonOpcUaClientNumericDataAddressPrototype(this, settings);
        }

        /// <inheritdoc />
        public override int CompareTo(IMonDataAddressBase other)
        {
            // The base comparison runs first so addresses of different kinds or data types order
            // by the base rules before any node number is looked at.
            var result = base.CompareTo(other);
            var otherPrototype = other as IMonOpcUaClientNumericDataAddress;
            // Any address that is not numeric keeps the base result, so a numeric address never
            // compares its node number against another kind.
            if (otherPrototype == null)
            {
                return result;
            }

            if (result != 0)
            {
                return result;
            }

            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            result = this.Address.CompareTo(otherPrototype.Address);
            // Equal node numbers fall through to the data type name, so two addresses on the same
            // node still get a fixed order.
            if (result != 0)
            {
                return result;
            }

            // Names compare ignoring case, so "Int32" and "int32" sort as equal.
            return string.Compare(DataType.Name, otherPrototype.DataType.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public override MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType => MonOpcUaClientDataAddressSortOrder.Numeric;

        /// <summary>
        /// Gets or sets the specific node id for the numeric data address.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName(ADDRESS_DISPLAY_NAME)]
        public uint Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Links the field to the Address property for the aspect settings; a renamed property must
        /// keep this nameof in step.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Address) })]
        private uint _address;

        /// <summary>
        /// Creates the address with the data type by default; the prototype then sets the type and
        /// the values it carries.
        /// </summary>
        internal MonOpcUaClientNumericDataAddress(IMonContext context, MonInstanceOptions options)
            : this(context, MonOpcUaClientDataAddressUtils.DefaultDatatype, options)
        {
        }

        /// <inheritdoc/>
        protected MonOpcUaClientNumericDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
            // Do nothing.
        }

        /// <inheritdoc />
        protected MonOpcUaClientNumericDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
            // Do nothing.
        }
    }
}
