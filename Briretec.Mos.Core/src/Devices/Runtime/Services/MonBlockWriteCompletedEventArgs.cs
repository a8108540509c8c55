using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Tells that writing a block has been completed; the block holds the results.
    /// </summary>
    public class MonBlockWriteCompletedEventArgs : EventArgs
    {
        public MonBlockWriteCompletedEventArgs([NotNull] IMonWriteBlock block)
        {
            Block = block ?? throw new ArgumentNullException(nameof(block));
        }

        public IMonWriteBlock Block { get; }
    }
}
