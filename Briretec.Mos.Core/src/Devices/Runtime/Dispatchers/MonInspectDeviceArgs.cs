/*
 * Carries the owner, device, driver and channel into a controller's device inspection, plus a
 * Prepare flag that the inspection can turn on.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Common.Utils;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public class MonInspectDeviceArgs<TPrototype, TDriverBundle> where TPrototype : IMonDevicePrototype
    {
        public MonInspectDeviceArgs(IMonRuntimeDeviceBase owner, TPrototype device, TDriverBundle driver, [NotNull] IMonRuntimePrimaryDevice channel)
        {
            Owner = owner;
            Device = device;
            Driver = driver;
            // A null channel throws ArgumentNullException at construction.
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
            // Each inspection gets a fresh flag. MonCapacityBlockController turns it on when the
            // device's items per request differ from its stored Size.
            Prepare = new MonImmutableTrue();
        }

        public IMonRuntimeDeviceBase Owner { get; private set; }
        public TPrototype Device { get; private set; }
        public TDriverBundle Driver { get; private set; }
        public IMonRuntimePrimaryDevice Channel { get; }
        public MonImmutableTrue Prepare { get; private set; }
    }
}
