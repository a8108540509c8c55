/*
 * Event data for a change to a collection's child items. It carries the change mode, the affected
 * items (which must not be null) and optional indices.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonChildItemsChangedEventArgs<TItem> : EventArgs
    {
        public MonChildItemsChangedEventArgs(MonCollectionChangedMode mode, [NotNull] TItem[] affectedItems, [CanBeNull] int[] indices)
        {
            if (affectedItems == null)
            {
                throw new ArgumentNullException(nameof(affectedItems));
            }

            Mode = mode;
            AffectedItems = affectedItems;
            // May be null, and nothing checks that its length matches AffectedItems.
            Indicies = indices;
        }

        public MonCollectionChangedMode Mode { get; private set; }
        [NotNull]
        public TItem[] AffectedItems { get; private set; }
        [CanBeNull]
        public int[] Indicies { get; private set; }
    }
}
