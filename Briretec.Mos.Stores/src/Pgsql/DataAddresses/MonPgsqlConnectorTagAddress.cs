/*
 * Defines a writable data address for tag data from a PostgreSQL database connector, built on the
 * generic database connector address with its own prototype and tuple types. Instances come either
 * from the internal context constructor or from the stamp-and-tuples constructor, and
 * GetTupleInstance creates the tuples. Display text comes from the shared connector utilities and
 * also sets the order between two such addresses. The data type setter carries caller access, tag
 * update permission and MonInfluxConnectorDataTypeValidation attributes.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Influx.Validation;
using System;


namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// Represents a address to data originating from a PostgreSql database
    /// </summary>

    public sealed class MonPgsqlConnectorTagAddress : MonDatabaseConnectorAddress<MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressTuple>, IMonPgsqlConnectorTagAddress
    {
        /// <summary>
        /// Default data type of the address.
        /// </summary>
        public static readonly MonDataType DefaultDataType = MonDataType.Double;



        internal MonPgsqlConnectorTagAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }



        protected MonPgsqlConnectorTagAddress(MonObjectStamp stamp, MonDataType dataType, MonPgsqlConnectorTagAddressTuple[] tuples)
            : base(stamp, dataType, tuples)
        {
        }



        public override MonPgsqlConnectorTagAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype from the current state of this address and the
            // given settings.
            return new MonPgsqlConnectorTagAddressPrototype(this, settings);
        }


        /// <summary>
        /// When both addresses are of this type, the base result is discarded and an ordinal
        /// display text comparison decides, so "B" sorts before "a".
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            var compareTo = base.CompareTo(other);

            if (other is MonPgsqlConnectorTagAddress otherAddress)
            {
                return string.Compare(DisplayText, otherAddress.DisplayText, StringComparison.Ordinal);
            }

            return compareTo;
        }



        public override string DisplayText => MonDatabaseConnectorUtils.GetDisplayText(this);

        public override bool IsReadOnly => false;
        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.Tag;

        protected override MonPgsqlConnectorTagAddressTuple GetTupleInstance(IMonContext context, MonUidId id, MonInstanceOptions options)
        {
            return new MonPgsqlConnectorTagAddressTuple(context, id, options);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonInfluxConnectorDataTypeValidation]
        public override MonDataType DataType
        {
            get { return base.DataType; }
            set { base.DataType = value; }
        }


        public override bool SupportedHistoryRead => true;
    }
}
