using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    /// <summary>
    /// Represents the polling obtainer for S7 inputs.
    /// </summary>
    public class MonS7InputsObtainer : MonS7Obtainer
    {
        /// <summary>
        /// Creates an obtainer for S7 inputs.
        /// </summary>
        /// <param name="updateRate">The rate to update the inputs.</param>
        /// <param name="owner">The device that will own the obtainer.</param>
        public MonS7InputsObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
        }

        /// <summary>
        /// Only input addresses attach here; other areas go to their own obtainers.
        /// </summary>
        protected override void CanBeAttachedCore(MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf(() => address is MonS7InputAddressPrototype);
        }

        protected override MonSpanGroup<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> GetGroupInstance()
        {
            // Each input group is created fresh per rebuild and reads the input area for the
            // owner.
            return new MonS7InputsBlock(Owner);
        }

        /// <summary>
        /// Order value 1, between merkers 0 and outputs 2.
        /// </summary>
        public override int Order => 1;
    }
}
