/*
 * Base channel service for IEC 60870 devices that ties the device bundle to an IEC 60870
 * prototype. Its settings check only passes the call on to the general channel service; subclasses
 * such as the IEC 104 channel service add their own comparisons.
 */
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;

#nullable enable

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    public abstract class MonIec60870ChannelService<TDeviceBundle, TPrototype> : MonChannelService<TDeviceBundle, TPrototype>
        where TDeviceBundle : MonChannelServiceDeviceBundle<TPrototype>
        where TPrototype : IMonIEC60870DevicePrototype
    {
        protected MonIec60870ChannelService(Core.Devices.Runtime.IMonRuntimeDevice<TPrototype> owner) 
            : base(owner)
        {
        }

        protected override void ThrowOrValidateChannelSettingsCore(TPrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);
        }
    }
}
