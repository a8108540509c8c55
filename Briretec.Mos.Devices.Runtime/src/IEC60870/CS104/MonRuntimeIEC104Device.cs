using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Connections;
using Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104
{
    /// <summary>
    /// What the IEC 104 primary and sub-devices share: the IEC 60870 runtime over the IEC 104
    /// link, and the write service that sends commands over it.
    /// </summary>
    public abstract class MonRuntimeIEC104Device<TDevice, TDevicePrototype> : MonIEC60870RuntimeDevice<TDevice, TDevicePrototype, MonIEC104DeviceBundle>
        where TDevice : IMonIEC60870Device, IMonDeviceBase
        where TDevicePrototype : IMonIEC104DevicePrototype
    {
        protected MonRuntimeIEC104Device(TDevice creator) : base(creator)
        {
        }

        /// <summary>
        /// The connection of the channel this device is on (null while it is not connected).
        /// </summary>
        public MonCS104Connection Client => Gcs.GetChannelService<MonIEC104DeviceBundle>().CurrentDriver()?.Client;

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonIec104WriteService<TDevicePrototype>(this));
        }
    }
}
