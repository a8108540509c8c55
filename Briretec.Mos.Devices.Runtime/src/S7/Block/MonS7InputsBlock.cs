/*
 * An S7 block that fills a caller-supplied byte buffer from the inputs area, using this block's
 * Start and Length. Only the area code passed to ReadAreaAsync and the display name differ from
 * the merker and outputs blocks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.S7;

namespace Briretec.Mos.Devices.Runtime.S7.Block
{
    public sealed class MonS7InputsBlock : MonS7Block
    {
        public MonS7InputsBlock([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override async Task ReadAreaAsync(MonS7EthernetDriverBundle bundle, byte[] bytes,
            CancellationToken cancellationToken)
        {
            // Start and Length are cast to int. The bytes land in the buffer passed in, and the
            // area code is 129.
            await bundle.Client.ReadAreaAsync(129, 0, (int) Start, (int) Length, 2, bytes,
                cancellationToken).ConfigureAwait(false);
        }

        protected override string GetAreaDisplayText()
        {
            return MonS7Utils.INPUTS_AREA_DISPLAY_NAME;
        }
    }
}
