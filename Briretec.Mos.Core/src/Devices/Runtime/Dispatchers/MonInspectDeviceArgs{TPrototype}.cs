using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Сontains device inspection arguments
    /// </summary>
    /// <typeparam name="TPrototype">Device prototype</typeparam>
    public class MonInspectDeviceArgs<TPrototype>
        where TPrototype : IMonDevicePrototype
    {
        /// <summary>
        /// The Prepare flag starts new for each inspection, and an inspector raises it to ask for
        /// re-preparation.
        /// </summary>
        public MonInspectDeviceArgs(IMonRuntimeDeviceBase owner, TPrototype device)
        {
            Owner = owner;
            Device = device;
            Prepare = new MonImmutableTrue();
        }

        /// <summary>
        /// Owner
        /// </summary>
        public IMonRuntimeDeviceBase Owner { get; private set; }

        /// <summary>
        /// Device
        /// </summary>
        public TPrototype Device { get; private set; }

        /// <summary>
        /// If inspection device has occured, then this flag must be set for a controller or a scheduler
        /// </summary>
        public MonImmutableTrue Prepare { get; private set; }
    }
}
