/*
 * Declares the monitor-side IEC 60870 polling group as a sealed class. It adds no members of its
 * own and matches the control group apart from its name.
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
    public sealed class MonIEC60870MonitorGroup<TDriver, TDevice> : MonIEC60870PollingGroup<TDriver, TDevice>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The owner device is passed straight to the base constructor and is annotated as not
        /// null.
        /// </summary>
        public MonIEC60870MonitorGroup([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }
    }
}
