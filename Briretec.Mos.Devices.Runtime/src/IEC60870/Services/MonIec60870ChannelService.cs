using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    /// <summary>
    /// CS101 channel service
    /// </summary>
    /// <typeparam name="TDriver">The type of the driver.</typeparam>
    /// <typeparam name="TDevice">The type of the device.</typeparam>
    public abstract class MonIec60870ChannelService<TDriver, TDevice> : MonChannelService<TDriver, TDevice>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870PrimaryDevicePrototype
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonIec60870ChannelService{TDriver, TDevice}"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected MonIec60870ChannelService([NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Throws or validates channel settings core method
        /// </summary>
        /// <param name="driverPrototype">The driver prototype.</param>
        /// <exception cref="MonCommunicationException"></exception>
        protected override void ThrowOrValidateChannelSettingsCore(TDevice driverPrototype)
        {
            // Base validation runs first, so its exceptions take precedence over the mismatch
            // check below.
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);
            
            // A device can only share the channel if its CA, COT and IOA sizes, maximum ASDU size
            // and originator address all match the channel's cycle prototype. Any difference
            // rejects the device.
            if (driverPrototype.SizeOfCA != CyclePrototype.SizeOfCA
                || driverPrototype.SizeOfCOT != CyclePrototype.SizeOfCOT
                || driverPrototype.SizeOfIOA != CyclePrototype.SizeOfIOA
                || driverPrototype.MaxASDUSize != CyclePrototype.MaxASDUSize
                || driverPrototype.OriginatorAddress != CyclePrototype.OriginatorAddress)
            {
                // IsIntent marks this as a deliberate rejection of the configuration rather than a
                // transport failure.
                throw new MonCommunicationException(false) {IsIntent = true};
            }
        }
    }
}
