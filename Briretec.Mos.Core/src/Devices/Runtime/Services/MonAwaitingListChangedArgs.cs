using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Tells that the list of operations awaiting execution has changed, with the list as it is
    /// now.
    /// </summary>
    public class MonAwaitingListChangedArgs : EventArgs
    {
        public MonAwaitingListChangedArgs([NotNull] IReadOnlyList<MonAwaitExecutionItem> awaitingItems)
        {
            AwaitingItems = awaitingItems ?? throw new ArgumentNullException(nameof(awaitingItems));
        }

        public IReadOnlyList<MonAwaitExecutionItem> AwaitingItems { get; }
    }
}
