/*
 * An S7 block that fills a caller-supplied byte buffer from the outputs area, using this block's
 * Start and Length. Only the area code passed to ReadAreaAsync and the display name differ from
 * the inputs and merker blocks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.S7;

namespace Briretec.Mos.Devices.Runtime.S7.Block
{
    public sealed class MonS7OutputsBlock : MonS7Block
    {
        public MonS7OutputsBlock([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override async Task ReadAreaAsync(MonS7EthernetDriverBundle bundle, byte[] bytes,
            CancellationToken cancellationToken)
        {
            // Same call as the other blocks with area code 130. Start and Length are cast to int,
            // and the result is written into the supplied buffer.
            await bundle.Client.ReadAreaAsync(130, 0, (int) Start, (int) Length, 2, bytes,
                cancellationToken).ConfigureAwait(false);
        }

        protected override string GetAreaDisplayText()
        {
            // This text names the area in messages about this block.
            return MonS7Utils.OUTPUTS_AREA_DISPLAY_NAME;
        }
    }
}
