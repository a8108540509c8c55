namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// One state of an object in its <see cref="MonStateChain"/>.
    /// </summary>
    public sealed class MonStateChainItem
    {
        public MonStateChainItem(MonObjectState state, bool isImportant)
        {
            State = state;
            IsImportant = isImportant;
        }

        public MonObjectState State { get; }

        /// <summary>
        /// Whether the change that led to this state counts for the persisted object.
        /// </summary>
        public bool IsImportant { get; }

        public override string ToString()
        {
            return State.ToString();
        }
    }
}
