using Newtonsoft.Json;
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Metadata;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// Base class of all MON Modbus devices.
    /// </summary>
    public abstract partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> :
        MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>,
        IMonCommonModbusDevice
            where TParent : IMonTrackingObject, IMonContextDependent
            where TRTObject : IMonRuntimeDeviceBase
            where TPrototype : IMonDevicePrototype
            where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
            where TSubDevice : IMonSubDevice
    {
        #region Fields
        /// <summary>
        /// Flag to reverse bits in data block.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ReverseBitOrdering) })]
        private bool _reverseBitOrdering;

        /// <summary>
        /// Flag to swap bytes in strings.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(SwapBytesInString) })]
        private bool _reverseBytesInString;

        /// <summary>
        /// Flag for the first low DWORD in 64 bit data types.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(FirstDwordLowIn64Bit) })]
        private bool _firstDwordLowIn64BitDataTypes;

        /// <summary>
        /// Flag for the first low WORD in 32 bit data types.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(FirstWordLowIn32Bit) })]
        private bool _firstWordLowIn32Bit;

        /// <summary>
        /// The coils output data block size.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(OutputCoilsBlockSize) })]
        private uint _outputCoilsCount;

        /// <summary>
        /// The coils input data block size.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(InputCoilsBlockSize) })]
        private uint _inputCoilsCount;

        /// <summary>
        /// The registers input data block size.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(InternalRegistersBlockSize) })]
        private uint _internalRegistersCount;

        /// <summary>
        /// The registers output data block size.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(HoldingRegistersBlockSize) })]
        private uint _holdingRegistersCount;

        /// <summary>
        /// Device slave ID.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(SlaveId) })]
        private byte _slaveId;

        #endregion
    }
}
