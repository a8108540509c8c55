/*
 * Shared base for Modbus numeric registers that adds a bit index and an MSB flag to the generic
 * data address. It orders registers so that Boolean addresses in the same register sort by bit.
 * Both public properties forward to private auto-properties whose aspect settings tie them to the
 * public names. The display text is built by a shared utility from this register's fields.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Modbus.Utils;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    [MonNoErrorHandling, MonErrorSignaling]
    [MonSummaryTracking]
    [MonTracking, MonTrackingRead, MonReadOnly(true)]
    [MonDeviceContextDependent]
    public abstract class MonModbusNumericRegister : MonModbusDataAddress, IMonNumericRegister
    {

        protected MonModbusNumericRegister([NotNull] IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        protected MonModbusNumericRegister(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }

        public override int CompareTo(IMonDataAddressBase other)
        {
            int result = base.CompareTo(other);
            // The bit index only breaks ties. A nonzero base comparison always wins, and for
            // non-Boolean types, registers that are equal in the base order stay equal: two Word
            // registers that differ only in BitIndex compare as 0.
            if (other is MonModbusNumericRegister datAdd)
            {
                if (result != 0)
                {
                    return result;
                }

                if (DataType == MonDataType.Boolean)
                {
                    return BitIndex.CompareTo(datAdd.BitIndex);
                }
            }

            return result;
        }

        [MonCallerAccess, MonPermission(MonTagPermissions.UpdateTag)]
        [MonReadOnly(true)]
        [DisplayName("Is MSB")]
        public bool IsMsb
        {
            get => this._isMsb;
            set => this._isMsb = value;
        }

        [MonCallerAccess, MonPermission(MonTagPermissions.UpdateTag)]
        [MonReadOnly(true)]
        [DisplayName("Bit index")]
        [MonBitIndexValidation(MaxBitIndex = MonModbusConstants.HoldingRegisterBitsCount - 1)]
        public uint BitIndex
        {
            get => this._bitIndex;
            set => this._bitIndex = value;
        }

        public override string DisplayText => MonModbusUtils.GetModbusNumericRegitsterDisplayText(this);

        /// <summary>
        /// The aspect settings name BitIndex as the related property for this backing value; the
        /// same pattern pairs _isMsb with IsMsb below.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(BitIndex) })]
        private uint _bitIndex
        {
            get;
            set;
        }

        [MonAspectSettings(RelatedProperties = new[] { nameof(IsMsb) })]
        private bool _isMsb
        {
            get;
            set;
        }
    }
}
