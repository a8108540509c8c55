/*
 * Provides the shared abstract base for the IEC 60870 control and monitor groups. It binds the
 * aggregated count group to IEC 60870 driver bundles and device prototypes, and addresses points
 * through IOA data address prototypes. The constructor is protected, so only derived groups can
 * create one.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;
using Briretec.Mos.Devices.Runtime.IEC60870.Obtainers;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    /// <summary>
    /// The base group's address type is IMonIOADataAddressPrototype and its last type argument is
    /// int, so subclasses inherit that address type.
    /// </summary>
    public abstract class MonIEC60870PollingGroup<TDriver, TDevice>
        : MonAggregatedCountGroup<TDriver, TDevice, IMonIOADataAddressPrototype, int>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The constructor passes the owner through with no extra setup.
        /// </summary>
        protected MonIEC60870PollingGroup([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TDevice, TDriver> @params)
        {
            return Task.FromResult<MonAddressValueSetCollection>(null);
        }
    }
}
