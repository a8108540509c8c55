using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    /// <summary>
    /// Represents the polling obtainer for S7 outputs.
    /// </summary>
    public class MonS7OutputsObtainer : MonS7Obtainer
    {
        /// <summary>
        /// Creates an obtainer for S7 outputs.
        /// </summary>
        /// <param name="updateRate">The rate to update outputs.</param>
        /// <param name="owner">The device that will own the obtainer.</param>
        public MonS7OutputsObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
        }

        /// <summary>
        /// Only output addresses attach here; other areas go to their own obtainers.
        /// </summary>
        protected override void CanBeAttachedCore(MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf(() => address is MonS7OutputAddressPrototype);
        }

        protected override MonSpanGroup<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> GetGroupInstance()
        {
            // Each output group is created fresh per rebuild and reads the output area for the
            // owner.
            return new MonS7OutputsBlock(Owner);
        }

        /// <summary>
        /// Order value 2, between inputs 1 and data blocks 3.
        /// </summary>
        public override int Order => 2;
    }
}
