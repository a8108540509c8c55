using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    /// <summary>
    /// Represents the polling obtainer for S7 merkers.
    /// </summary>
    public class MonS7MerkerObtainer : MonS7Obtainer
    {
        /// <summary>
        /// Creates an obtainer for S7 merkers.
        /// </summary>
        /// <param name="updateRate">The rate to poll merkers.</param>
        /// <param name="owner">The device that owns the obtainer.</param>
        public MonS7MerkerObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
        }

        /// <summary>
        /// Only merker addresses attach here; other areas go to their own obtainers.
        /// </summary>
        protected override void CanBeAttachedCore(MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf(() => address is MonS7MerkerAddressPrototype);
        }

        protected override MonSpanGroup<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> GetGroupInstance()
        {
            // Each merker group is created fresh per rebuild and reads the merker area for the
            // owner.
            return new MonS7MerkerBlock(Owner);
        }

        /// <summary>
        /// Order value 0, the lowest among the S7 obtainers shown.
        /// </summary>
        public override int Order => 0;
    }
}
