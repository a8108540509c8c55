using System;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Arguments of a state change of a tracked object: what caused it, the state before and the
    /// state after.
    /// </summary>
    public class MonStateChangedEventArgs : EventArgs
    {
        public MonStateChangedEventArgs(MonStateChangedSource source, MonStateChainItem previous, MonStateChainItem next)
        {
            Source = source;
            Previous = previous ?? throw new ArgumentNullException(nameof(previous));
            Next = next ?? throw new ArgumentNullException(nameof(next));
        }

        public MonStateChangedSource Source { get; }

        public MonStateChainItem Previous { get; }

        public MonStateChainItem Next { get; }
    }
}
