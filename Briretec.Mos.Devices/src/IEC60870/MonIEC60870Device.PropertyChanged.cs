using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.IEC60870.Addresses;

namespace Briretec.Mos.Devices.IEC60870
{
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : 
        MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>, IMonIEC60870Device, IMonCommonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : Runtime.IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {
        /// <summary>
        /// Tells the PropertyChanged listeners that the setting named by the caller changed.
        /// </summary>
        protected void OnMonPropertyChanged([CallerMemberName] string propertyName = null)
        {
            ((IMonTrackingHelper) this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares two setting values by value; two nulls are equal.
        /// </summary>
        protected static bool AreEqual(object first, object second)
        {
            return Equals(first, second);
        }
    }
}
