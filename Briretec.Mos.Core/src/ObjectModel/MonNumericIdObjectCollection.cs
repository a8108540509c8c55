/*
 * Keeps a collection of items keyed by numeric ids, ordered by one shared comparer that compares
 * only each id's number. It can also propose an id for a new item: one past the highest number in
 * use, or else the slot just after the first gap in the sorted ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.ObjectModel
{
    public abstract class MonNumericIdObjectCollection<TItem, TCollectionOwner> :
        MonOrderedObjectContainer<MonNumericId, TItem, TCollectionOwner>
        where TItem : IMonUniqueObject<MonNumericId>, IMonSummaryTrackingObject,
        Briretec.Mos.Core.ObjectModel.Collections.IMonIndexInfoProvider where TCollectionOwner : IMonSummaryTrackingObject
    {

        /// <summary>
        /// One static comparer is shared by every collection of the same closed generic type. It
        /// orders and matches ids by their unsigned Number alone.
        /// </summary>
        private static readonly Utils.MonKeyComparer<MonNumericId, uint> ComparerInstance = new Utils.MonKeyComparer<MonNumericId, uint>(x => x.Number);

        protected MonNumericIdObjectCollection(TCollectionOwner owner, IEnumerable<TItem> items, MonInternalCollectionKind internalKind)
            : base(owner, items, ComparerInstance, internalKind)
        {
        }

        /// <summary>
        /// Returns 1 when the collection is empty. Otherwise it returns the highest number plus
        /// one, so ids 1, 2 and 5 give 6.
        /// </summary>
        public MonNumericId GetNextId()
        {
            if (Count == 0)
                return new MonNumericId(1);

            var id = new MonNumericId(SortedIds.Max(x => x.Number) + 1);

            if (!ContainsId(id))
                return id;

            // This fallback runs only when max+1 is already present. It walks the ids in ascending
            // order and stops at the first pair more than one apart. For ids 3, 4 and 7, lastId
            // ends at 4 and 5 is returned. If the ids have no gap, it throws.
            MonNumericId lastId = null;
            var useFirstUncontinuousLocation = false;

            foreach (var currentId in SortedIds)
            {
                if (lastId != null && Math.Abs(currentId.Number - lastId.Number) > 1)
                {
                    useFirstUncontinuousLocation = true;
                    break;
                }
                lastId = currentId;
            }

            if (!useFirstUncontinuousLocation)
                throw new InvalidOperationException("Unable to found next Numeric ID");

            return new MonNumericId(lastId.Number + 1);

        }

    }
}
