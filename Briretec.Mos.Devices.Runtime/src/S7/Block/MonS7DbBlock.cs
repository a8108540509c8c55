using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.S7;
using Sharp7;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.S7.Block
{
    /// <summary>
    /// Represents a polling group that read a S7 data block.
    /// </summary>
    public sealed class MonS7DbBlock : MonS7Block
    {
        /// <summary>
        /// Creates a data block group for polling.
        /// </summary>
        /// <param name="owner">The owner of this block instance.</param>
        /// <param name="dbNumber">The data block number that this group represents.</param>
        public MonS7DbBlock(IMonRuntimeDeviceBase owner, ushort dbNumber) : base(owner)
        {
            DbNumber = dbNumber;
        }

        /// <summary>
        /// The S7 data block number for this group.
        /// </summary>
        public ushort DbNumber { get; }

        /// <summary>
        /// Reads Length bytes from Start within this data block into the buffer; the buffer must
        /// hold at least Length bytes.
        /// </summary>
        protected override async Task ReadAreaAsync(MonS7EthernetDriverBundle bundle, byte[] bytes, CancellationToken cancellationToken)
        {
            // The area is always the data block area, so only the block number separates one group
            // from another.
            await bundle.Client.ReadAreaAsync(
                S7Consts.S7AreaDB, DbNumber, (int)Start, (int)Length,
                S7Consts.S7WLByte, bytes, cancellationToken)
                .ConfigureAwait(false);
        }

        protected override string GetAreaDisplayText() => MonS7Utils.DB_AREA_DISPLAY_NAME;

    }
}
