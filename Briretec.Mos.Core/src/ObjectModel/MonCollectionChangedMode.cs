namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A kind of collection change
    /// </summary>
    public enum MonCollectionChangedMode
    {
        /// <summary>
        /// The numeric values are positional, so reordering changes the meaning of stored values.
        /// </summary>
        Add,
        Remove,
        Clear
    }
}
