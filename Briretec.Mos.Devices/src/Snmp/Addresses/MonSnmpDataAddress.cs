/*
 * Base for SNMP data addresses of a tag. It holds an object identifier as a uint array beside the
 * inherited data type. SNMP addresses sort by OID and then by data type name, and their display
 * text comes from MonSnmpUtils. History reads are not offered.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Snmp.Validation;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public abstract class MonSnmpDataAddress<TSnmpDataAddress> : MonDataAddress<TSnmpDataAddress>, IMonCommonSnmpDataAddress
        where TSnmpDataAddress : IMonDataAddressPrototype
    {
        public const string OID_PROPERTY_NAME = "Oid";

        /// <summary>
        /// Comparer that CompareTo uses for the OID arrays; each instance creates its own and never
        /// reassigns it.
        /// </summary>
        protected readonly MonSnmpUtils.MonSnmpComparer comparer = new MonSnmpUtils.MonSnmpComparer();

        protected MonSnmpDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }

        protected MonSnmpDataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        /// <summary>
        /// A child-collection change raised to this address ends in NotSupportedException instead
        /// of being handled.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        public override int CompareTo(IMonDataAddressBase other)
        {
            // An address that is not an SNMP address falls back to the base ordering, so mixed
            // lists can still be sorted.
            if (!(other is IMonCommonSnmpDataAddress address)) return base.CompareTo(other);

            var diff = this.comparer.Compare(Oid, address.Oid);
            if (diff != 0) return diff;

            // Equal OIDs are then ordered by data type name, ignoring case. For example, "Int32"
            // and "int32" compare as 0, so those two addresses tie.
            return string.Compare(DataType.Name, address.DataType.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.Secondary;

        #region Properties

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonSnmpOidValidation(FieldName = OID_PROPERTY_NAME)]
        [DisplayName(OID_PROPERTY_NAME)]
        public uint[] Oid
        {
            // The array is handed out and stored by reference, so changing its elements changes
            // this address's OID.
            get => _oid;
            set => _oid = value;
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonSnmpDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        /// <summary>
        /// Backing store for Oid. It starts at MonSnmpUtils.DefaultOid, so a new address has an OID
        /// before one is assigned. The aspect settings link it to the Oid property by name.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { OID_PROPERTY_NAME })]
        private uint[] _oid { get; set; } = MonSnmpUtils.DefaultOid;

        #endregion

        #region Overrides

        public override string DisplayText => MonSnmpUtils.GetDisplayText(this);

        public override bool SupportedHistoryRead => false;

        #endregion
    }
}
