/*
 * Abstract base for devices that also implement IMonEventDevice, on top of the general device
 * base. It adds no members of its own: it narrows the prototype type to IMonEventDevicePrototype
 * and passes both construction paths straight to the base.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The sub-device collection must be an ordered container keyed by text id whose owner type is
    /// IMonDeviceBase, and the parent must be both tracking and context dependent.
    /// </summary>
    public abstract class MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, TAddress> :
        MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, TAddress>,
        IMonEventDevice
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonEventDevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
        where TAddress : IMonDataAddressBase
    {
        #region ctor

        /// <summary>
        /// Builds a new device in a context with the given id and options.
        /// </summary>
        protected MonEventDevice([NotNull] IMonContext context,
            MonTextId id,
            MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Builds a device from an id, an object stamp and an existing sub-device array, with no
        /// context argument.
        /// </summary>
        protected MonEventDevice(MonTextId id,
            MonObjectStamp stamp,
            TSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion
    }
}
