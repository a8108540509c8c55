using Briretec.Mos.Core;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using System.Runtime.Serialization;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Devices.IEC60870
{
    [MonAutoChange]
    [MonContext(typeof(MonIEC60870DevicePrototype<,>))]
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> :
        MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>,
        IMonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {
        #region IMonIEC60870Device Implementation
        /// <summary>
        /// Common address of the IEC60870-5-104 (nedded for time sync)
        /// </summary>
        [MonIgnoreMetadata]
        public int? CommonAddressOptional
        {
            // The backing value is a plain int, so this nullable result always has a value and is
            // never null.
            get { return _commonAddress; }
        }
        #endregion
    }
}
