using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Controller processing arguments
    /// </summary>
    /// <typeparam name="TDevice">Device prototype</typeparam>
    /// <typeparam name="TDriverBundle">Driver bundle</typeparam>
    public class MonControllerProcessingArgs<TDevice, TDriverBundle>
        where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// Carries the device, its prototype, the driver bundle and the cancellation token for one
        /// processing cycle.
        /// </summary>
        public MonControllerProcessingArgs(IMonRuntimeDeviceBase device, TDevice devicePrototype, TDriverBundle driverBundle, CancellationToken cancellationToken)
        {
            Device = device;
            DevicePrototype = devicePrototype;
            DriverBundle = driverBundle;
            CancellationToken = cancellationToken;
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
        public TDriverBundle DriverBundle { get; private set; }

        /// <summary>
        /// Cancellation token
        /// </summary>
        public CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// Has current cycle any data to work (read or write) with physical device
        /// </summary>
        public bool HasValues { get; set; }
    }
}
