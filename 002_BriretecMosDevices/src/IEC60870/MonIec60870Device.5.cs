using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.IEC60870.Addresses;

namespace Briretec.Mos.Devices.IEC60870
{
	[MonObjectMetadata(typeof(MonDeviceMetadata), "Iec60870Properties", null)]
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : 
        MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>, IMonIEC60870Device, IMonCommonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : Runtime.IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {
    }
}
