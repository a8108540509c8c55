/*
 * Adds an unsigned information object address (IOA), starting at 1, to a monitored data address
 * and defines how such addresses sort. Non-IOA addresses use the base ordering. IOA addresses sort
 * control addresses before monitor addresses and otherwise by IOA. Both constructors only forward
 * to MonDataAddress. DataType and IOA carry permission and caller-access attributes, and IOA also
 * carries range validation against MIN_IOA and MAX_IOA.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Validation;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    public abstract class MonIOADataAddress<TPrototype> : MonDataAddress<TPrototype>,
        IMonCommonIOADataAddress
        where TPrototype : IMonIOADataAddressPrototype
    {
        public const string IOA_DISPLAY_NAME = "Information Object Address";

        protected MonIOADataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }

        protected MonIOADataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        public override int CompareTo(IMonDataAddressBase other)
        {
            // If the other address has no IOA, ordering is left entirely to the base comparison.
            if (!(other is IMonCommonIOADataAddress oth))
            {
                return base.CompareTo(other);
            }

            // Control-versus-monitor is decided before the IOA is looked at, so a monitor address
            // with IOA 1 still sorts after a control address with IOA 1000.
            if (this is IMonMonitorDataAddress && other is IMonControlDataAddress)
            {
                return 1;
            }

            if (this is IMonControlDataAddress && other is IMonMonitorDataAddress)
            {
                return -1;
            }

            // Same kind on both sides compares IOA values as unsigned numbers, e.g. 5 against 12
            // gives a negative result, so 5 sorts first.
            return IOA.CompareTo(oth.IOA);
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Any child-collection change routed to this handler throws NotSupportedException
            // instead of being processed.
            throw new NotSupportedException();
        }

        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.SortByGroup;

        /// <summary>
        /// The aspect setting names IOA as the related property of this field; the default 1 is
        /// what new addresses start with.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(IOA) })]
        private uint _ioa = 1;

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [MonASDUDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }
        public override bool SupportedHistoryRead => false;

        /// <summary>
        /// The display-name constant is reused as the validation field name so messages and the UI
        /// label match.
        /// </summary>
        [DisplayName(IOA_DISPLAY_NAME)]
        [MonIntLessThanValidation(FieldName = IOA_DISPLAY_NAME, Second = MonIEC60870DataAddressUtils.MAX_IOA)]
        [MonIntGreaterThanValidation(FieldName = IOA_DISPLAY_NAME, Second = MonIEC60870DataAddressUtils.MIN_IOA)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        public uint IOA
        {
            get => _ioa;
            set => _ioa = value;
        }
    }
}
