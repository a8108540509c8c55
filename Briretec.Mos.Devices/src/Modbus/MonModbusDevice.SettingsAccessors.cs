/*
 * Exposes the Modbus device's settings as public properties carrying permission, caller-access,
 * validation and display attributes, and pairs the remaining settings fields with private getters
 * and setters. Almost every accessor reads or writes one backing field directly, with no checks or
 * side effects. The exception is UseZeroBasedAddressing, whose setter also calls
 * UpdateTagProhibitions so that tag restrictions follow the new addressing mode. RequestTimeout
 * keeps its value in the base class; this class seals the override and adds the validation
 * attribute.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Modbus.Addresses;

namespace Briretec.Mos.Devices.Modbus
{
    public abstract partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> :
        MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>,
        IMonModbusDeviceInternal
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonDevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
    {
        #region Implementation of IMonCommonModbusDevice

        /// <summary>
        /// The value is held by the base property. This override only attaches the less-than check
        /// against 60000 ms and seals the property so derived devices cannot drop that rule.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIntLessThanValidation(Second = 60000, FieldName = "Request Timeout (ms)")]
        [DisplayName("Request Timeout (ms)")]
        public sealed override Int32 RequestTimeout
        {
            get { return base.RequestTimeout; }
            set { base.RequestTimeout = value; }
        }

        /// <summary>
        /// The setter only stores the flag and triggers no refresh, so a change has effect only
        /// where the flag is next read.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Use Function 22 for Register Bit Writes")]
        [Category("Data")]
        [MonSubCategory("Function")]
        public Boolean UseWriteBitmask
        {
            get { return _useWriteBitmask; }
            set { _useWriteBitmask = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Zero-based Addressing")]
        [Category("General")]
        [MonSubCategory("Main")]
        public Boolean UseZeroBasedAddressing
        {
            get { return _useZeroBasedAddressing; }
            // The field is assigned before UpdateTagProhibitions runs, so the update sees the new
            // addressing mode if it reads it. The update runs on every assignment, even when the
            // value is unchanged.
            set { _useZeroBasedAddressing = value; UpdateTagProhibitions(); }
        }
        /// <summary>
        /// No validation attribute is attached, so any Int32 is stored as given, including zero or
        /// negative values.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Code page")]
        public Int32 CodePage
        {
            get { return _codePage; }
            set { _codePage = value; }
        }

        #endregion

        #region Settings accessors

        /// <summary>
        /// Each private pair maps one-to-one onto its field without validation, so range rules come
        /// only from the field type.
        /// </summary>
        private Boolean GetLocalByteOrder()
        {
            return _useLocalModbusByteOrder;
        }

        private void SetLocalByteOrder(Boolean value)
        {
            _useLocalModbusByteOrder = value;
        }

        private Boolean GetFirstWordLowIn32Bit()
        {
            return _firstWordLowIn32Bit;
        }

        private void SetFirstWordLowIn32Bit(Boolean value)
        {
            _firstWordLowIn32Bit = value;
        }

        private Boolean GetFunction06Enabled()
        {
            return _useFunction06ForSingleRegisterWrites;
        }

        private void SetFunction06Enabled(Boolean value)
        {
            _useFunction06ForSingleRegisterWrites = value;
        }

        private Boolean GetFunction05Enabled()
        {
            return _useFunction05ForSingleCoilWrites;
        }

        private void SetFunction05Enabled(Boolean value)
        {
            _useFunction05ForSingleCoilWrites = value;
        }

        /// <summary>
        /// Coil and register counts are UInt32, so negatives cannot occur, but zero and any large
        /// value are stored unchanged.
        /// </summary>
        private UInt32 GetOutputCoilsCount()
        {
            return _outputCoilsCount;
        }

        private void SetOutputCoilsCount(UInt32 value)
        {
            _outputCoilsCount = value;
        }

        private UInt32 GetInputCoilsCount()
        {
            return _inputCoilsCount;
        }

        private void SetInputCoilsCount(UInt32 value)
        {
            _inputCoilsCount = value;
        }

        private UInt32 GetInternalRegistersCount()
        {
            return _internalRegistersCount;
        }

        private void SetInternalRegistersCount(UInt32 value)
        {
            _internalRegistersCount = value;
        }

        private UInt32 GetHoldingRegistersCount()
        {
            return _holdingRegistersCount;
        }

        private void SetHoldingRegistersCount(UInt32 value)
        {
            _holdingRegistersCount = value;
        }

        /// <summary>
        /// The slave id is a Byte, so the stored range is 0 to 255 and the setter applies no
        /// further restriction.
        /// </summary>
        private Byte GetSlaveId()
        {
            return _slaveId;
        }

        private void SetSlaveId(Byte value)
        {
            _slaveId = value;
        }

        /// <summary>
        /// The string byte-reversal and bit-ordering flags are stored as plain booleans, with no
        /// effect until they are read.
        /// </summary>
        private Boolean GetReverseBytesInString()
        {
            return _reverseBytesInString;
        }

        private void SetReverseBytesInString(Boolean value)
        {
            _reverseBytesInString = value;
        }

        private Boolean GetReverseBitOrdering()
        {
            return _reverseBitOrdering;
        }

        private void SetReverseBitOrdering(Boolean value)
        {
            _reverseBitOrdering = value;
        }

        /// <summary>
        /// This pair follows the same direct pattern as the 32-bit word-order pair, here for 64-bit
        /// data types.
        /// </summary>
        private Boolean GetFirstDwordLowIn64BitDataTypes()
        {
            return _firstDwordLowIn64BitDataTypes;
        }

        private void SetFirstDwordLowIn64BitDataTypes(Boolean value)
        {
            _firstDwordLowIn64BitDataTypes = value;
        }

        #endregion
    }
}
