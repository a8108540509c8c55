using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus.Addresses;

namespace Briretec.Mos.Devices.Modbus
{
    [MonObjectMetadata(typeof(MonDeviceMetadata), "ModbusBaseProperties", null)]
    abstract public partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice>
        : MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>,
            IMonModbusDeviceInternal, IMonCommonModbusDevice
            where TParent : IMonTrackingObject, IMonContextDependent
            where TRTObject : IMonRuntimeDeviceBase
            where TPrototype : IMonDevicePrototype
            where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
            where TSubDevice : IMonSubDevice
    {
        #region Properties

        /// <summary>
        /// These fields are plain backing stores. The setters store values as given, with no
        /// validation or range check, so a zero or negative timeout or code page is kept unchanged.
        /// </summary>
        bool _useLocalModbusByteOrder;
        int _requestTimeout;

        bool _swapBytesInString;
        bool _reverseBitOrdering;
        bool _firstDwordLowIn64bit;

        int _codePage;
        bool _useZeroBasedAddressing;
        bool _useFunction05ForSingleCoilWrites;
        bool _useFunction06ForSingleRegisterWrites;
        bool _useWritebitmask;
        /// <summary>
        /// Being a byte, the station number is limited to 0 through 255 by its type alone.
        /// </summary>
        byte _SlaveId;

        public byte SlaveId
        {
            get { return _SlaveId; }
            set { _SlaveId = value; }
        }

        public bool SwapBytesInString
        {
            get { return _swapBytesInString; }
            set { _swapBytesInString = value; }
        }

        public bool ReverseBitOrdering
        {
            get { return _reverseBitOrdering; }
            set { _reverseBitOrdering = value; }
        }

        public bool FirstDwordLowIn64Bit
        {
            
            // The property name capitalises "Bit" but the field does not. Both refer to the same
            // setting.
            get { return _firstDwordLowIn64bit; }
            set { _firstDwordLowIn64bit = value; }
        }
        /// <summary>
        /// Set request timeout of this device.
        /// </summary>
        public override int RequestTimeout
        {
            // This overrides the base member, so callers that go through the base type read and
            // write this device's own field.
            get { return _requestTimeout; }
            set { _requestTimeout = value; }
        }
        /// <summary>
        /// Set codepage of this device.
        /// </summary>
        public int CodePage
        {
            get { return _codePage; }
            set { _codePage = value; }
        }
        /// <summary>
        /// Set whether this device is using zero-based addressing.
        /// </summary>
        public bool UseZeroBasedAddressing
        {
            get { return _useZeroBasedAddressing; }
            set { _useZeroBasedAddressing = value; }
        }

        public bool UseWriteBitmask
        {
            // The field is spelled _useWritebitmask while the property is UseWriteBitmask. Search
            // for both spellings when renaming.
            get { return _useWritebitmask; }
            set { _useWritebitmask = value; }
        }

        #endregion

    }
}
