/*
 * Bundles the device, driver and cancellation token for a single poll call.
 */
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public class MonPollOptions<TDevice,TDriver> where TDevice : IMonDevicePrototype
    {
        public MonPollOptions(TDevice device, TDriver driver, CancellationToken cancellationToken)
        {
            Device = device;
            Driver = driver;
            CancellationToken = cancellationToken;
        }

        /// <summary>
        /// The only mutable member, so a caller can flag the poll as a refresh after the object is
        /// built.
        /// </summary>
        public bool IsRefresh { get; set; }

        public TDevice Device { get; }

        public TDriver Driver { get; }

        public CancellationToken CancellationToken { get; }
    }
}
