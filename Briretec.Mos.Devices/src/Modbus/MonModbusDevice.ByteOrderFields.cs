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
        /// Plain backing stores of the byte order and write function settings; the other settings
        /// are stored in the fields of the other parts of this class.
        /// </summary>
        bool _useLocalModbusByteOrder;
        bool _useFunction05ForSingleCoilWrites;
        bool _useFunction06ForSingleRegisterWrites;

        #endregion

    }
}
