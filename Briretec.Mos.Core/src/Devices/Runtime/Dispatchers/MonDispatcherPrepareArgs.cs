/*
 * Holds what a dispatcher needs while preparing: a cancellation token, the owning runtime device,
 * the device prototype, the driver bundle and the primary channel, all fixed at construction.
 */
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public class MonDispatcherPrepareArgs<TPrototype, TDriverBundle> where TPrototype : IMonDevicePrototype
    {
        /// <summary>
        /// Values are stored as given, and none of them is checked for null.
        /// </summary>
        public MonDispatcherPrepareArgs(CancellationToken cancellationToken, IMonRuntimeDeviceBase owner,
            TPrototype device, TDriverBundle driver, IMonRuntimePrimaryDevice channel)
        {
            CancellationToken = cancellationToken;
            Owner = owner;
            Device = device;
            Driver = driver;
            Channel = channel;
        }

        public CancellationToken CancellationToken { get; }
        public IMonRuntimeDeviceBase Owner { get; }
        public TPrototype Device { get; }
        public TDriverBundle Driver { get; }
        public IMonRuntimePrimaryDevice Channel { get; }
    }
}
