namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// The result of removing an item from a collection: whether it was removed, and the index it
    /// had (-1 where the collection has no order).
    /// </summary>
    public readonly struct MonRemoveItemResult
    {
        public static readonly MonRemoveItemResult NoEffect = new MonRemoveItemResult(false, -1);

        public MonRemoveItemResult(bool hasEffect, int index)
        {
            HasEffect = hasEffect;
            Index = index;
        }

        public bool HasEffect { get; }

        public int Index { get; }
    }
}
