using System;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// A failure reported by a store. DiscardData tells the store loop to drop the data of the
    /// failed write instead of putting it back for the next try.
    /// </summary>
    public class MonStoreException : Exception
    {
        public MonStoreException(string message, bool discardData = false)
            : base(message)
        {
            DiscardData = discardData;
        }

        public bool DiscardData { get; }
    }
}
