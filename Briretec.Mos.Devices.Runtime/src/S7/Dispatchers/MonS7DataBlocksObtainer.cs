using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    /// <summary>
    /// Represents the S7 obtainer for polling data blocks.
    /// </summary>
    public class MonS7DataBlocksObtainer : MonS7Obtainer
    {
        /// <summary>
        /// Creates an obtainer for the specified data block.
        /// </summary>
        /// <param name="updateRate">The rate to update the data block.</param>
        /// <param name="dbNumber">The denoting number of the data block.</param>
        /// <param name="owner">The device that will own the obtainer.</param>
        public MonS7DataBlocksObtainer(uint updateRate, ushort dbNumber, IMonRuntimeBlockDevice owner)
            : base(updateRate, owner)
        {
            DbNumber = dbNumber;
        }

        /// <summary>
        /// Accepts only data block addresses with this obtainer's number, so each data block is
        /// polled by its own obtainer.
        /// </summary>
        protected override void CanBeAttachedCore(MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            // An address in another data block, or in another area, leaves the signal off and
            // stays unattached here.
            signal.TurnOnIf(() => address is MonS7DataBlockAddressPrototype blockAddress
                && blockAddress.DbNumber == DbNumber);
        }

        protected override MonSpanGroup<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> GetGroupInstance()
        {
            // The group reads the same block number this obtainer filters on, so every attached
            // address lies inside the block it reads.
            return new MonS7DbBlock(Owner, DbNumber);
        }

        /// <summary>
        /// Order value 3, above merkers 0, inputs 1 and outputs 2.
        /// </summary>
        public override int Order => 3;

        /// <summary>
        /// The denoting number of the data block.
        /// </summary>
        public ushort DbNumber { get; }
    }
}
