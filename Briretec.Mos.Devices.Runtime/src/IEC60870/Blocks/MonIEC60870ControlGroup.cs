/*
 * Declares the control-side IEC 60870 polling group as a sealed class. It adds no members of its
 * own, so its polling behaviour and typing all come from MonIEC60870PollingGroup.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;
using Briretec.Mos.Devices.Runtime.IEC60870.Obtainers;
using System.Collections.Concurrent;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public sealed class MonIEC60870ControlGroup<TDriver, TDevice> : MonIEC60870PollingGroup<TDriver, TDevice>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The owner device is passed straight to the base constructor and is annotated as not
        /// null.
        /// </summary>
        public MonIEC60870ControlGroup([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }
    }
}
