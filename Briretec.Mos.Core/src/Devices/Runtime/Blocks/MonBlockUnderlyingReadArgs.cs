using Briretec.Common.Utils;
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Block underlying read arguments
    /// </summary>
    public class MonBlockUnderlyingReadArgs<TDevice, TDriverBundle>
        where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// RepeatBlock starts new for each read.
        /// </summary>
        public MonBlockUnderlyingReadArgs(IMonRuntimeDeviceBase device, TDevice devicePrototype, TDriverBundle bundle, CancellationToken cancellationToken)
        {
            Device = device;
            DevicePrototype = devicePrototype;
            Bundle = bundle;
            CancellationToken = cancellationToken;
            RepeatBlock = new MonImmutableTrue();
        }

        /// <summary>
        /// Device
        /// </summary>
        public IMonRuntimeDeviceBase Device { get; private set; }

        /// <summary>
        /// Device prototype
        /// </summary>
        public TDevice DevicePrototype { get; private set; }

        /// <summary>
        /// Driver bundle
        /// </summary>
        public TDriverBundle Bundle { get; private set; }

        /// <summary>
        /// Cancellation token
        /// </summary>
        public CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// True if block must be stopped but not cancelled
        /// </summary>
        public MonImmutableTrue RepeatBlock { get; private set; }
    }
}
