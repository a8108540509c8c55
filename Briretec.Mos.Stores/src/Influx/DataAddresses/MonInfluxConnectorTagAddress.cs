/*
 * Defines the Influx connector tag data address, which holds its Influx tuples and takes its
 * display text from MonDatabaseConnectorUtils. The base class calls GetTupleInstance to make tuple
 * objects, and GetKnownPrototype turns the address into an editable prototype. Sorting between two
 * addresses of this type uses their display text.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Influx.Validation;
using Briretec.Mos.Stores.Pgsql.DataAddresses;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// <para lang="en">Influx connector tag address</para>
    /// <para lang="tr">Influx connector etiket veri adresi</para>
    /// </summary>
    public sealed class MonInfluxConnectorTagAddress : MonDatabaseConnectorAddress<MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorTagAddressTuple>,
                                                        IMonInfluxConnectorTagAddress
    {
        /// <summary>
        /// <para lang="en">The default value of <see cref="DataType"/> property</para>
        /// <para lang="tr"><see cref="DataType"/> özelliğinin varsayılan değeri</para>
        /// </summary>
        public static readonly MonDataType DefaultDataType = MonDataType.Double;

        /// <summary>
        /// Makes a new address from a context, data type and instance options, with all setup done
        /// by the base.
        /// </summary>
        internal MonInfluxConnectorTagAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }

        /// <summary>
        /// Rebuilds an address from a stamp and an existing tuple array, which go straight to the
        /// base.
        /// </summary>
        internal MonInfluxConnectorTagAddress(MonObjectStamp stamp, MonDataType dataType, MonInfluxConnectorTagAddressTuple[] tuples)
            : base(stamp, dataType, tuples)
        {
        }

        /// <inheritdoc />
        public override int CompareTo(IMonDataAddressBase other)
        {
            // The base result is worked out first but is returned only when other is not an Influx
            // tag address.
            int comparison = base.CompareTo(other);

            MonInfluxConnectorTagAddress otherAddress = other as MonInfluxConnectorTagAddress;

            if(otherAddress != null)
            {
                // Ordinal comparison goes by character code, so "B" (66) sorts before "a" (97),
                // whatever the culture.
                return string.Compare(DisplayText, otherAddress.DisplayText, StringComparison.Ordinal);
            }

            return comparison;
        }

        /// <inheritdoc />
        public override MonInfluxConnectorTagAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // The prototype is built from this address and the given settings.
            return new MonInfluxConnectorTagAddressPrototype(this, settings);
        }

        /// <inheritdoc />
        public override string DisplayText => MonDatabaseConnectorUtils.GetDisplayText(this);


        /// <inheritdoc />
        public override bool SupportedHistoryRead => true;

        /// <inheritdoc />
        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.Alphanumeric;

        /// <inheritdoc />
        public override bool IsReadOnly => false;
        

        /// <inheritdoc />
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonInfluxConnectorDataTypeValidation]
        public override MonDataType DataType
        {
            // The override keeps the value in the base and exists only so the attributes above
            // apply to this property.
            get => base.DataType;
            set => base.DataType = value;
        }

        /// <inheritdoc />
        protected override MonInfluxConnectorTagAddressTuple GetTupleInstance(IMonContext context, MonUidId id, MonInstanceOptions options)
        {
            // The base calls this when it needs a tuple object for the given id.
            return new MonInfluxConnectorTagAddressTuple(context, id, options);
        }
    }
}
