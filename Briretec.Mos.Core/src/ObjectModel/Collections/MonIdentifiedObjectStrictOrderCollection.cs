/*
 * ID-unique collection that keeps items at fixed positions, like a list. Derived classes store the
 * items and map an ID to its index. This class validates arguments, checks that an ID lookup
 * really finds the same object, subscribes to ID changes on insert and unsubscribes on removal.
 * Add, the indexer read and the interface members all go through Insert, RemoveAt, IndexOf and
 * GetItemByIndex, so those methods hold every check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    public abstract class MonIdentifiedObjectStrictOrderCollection<TID, TItem> : MonIdentifiedObjectCollectionBase<TID, TItem>, IMonUniqueObjectOrderedCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        protected MonIdentifiedObjectStrictOrderCollection()
        {
        }

        protected abstract TItem GetItemByIndex(int index);

        protected abstract void InsertItem(int index, [NotNull] TItem item);

        protected abstract void RemoveItemAt(int index);

        /// <summary>
        /// Expected to return a negative number when no item has the ID. IndexOf, Remove,
        /// ContainsId and GetItemById all test for that.
        /// </summary>
        public abstract int GetIndexForId(TID id);

        public override void Add(TItem item)
        {
            // Appends: inserting at Count puts the item after the last one.
            Insert(Count, item);
        }

        public override void Insert(int index, TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (item.ID == null) throw new ArgumentException(nameof(item));

            // Count itself is allowed, so valid indexes run from 0 to Count inclusive. This check
            // sits outside the try, so a bad index stays ArgumentOutOfRangeException and never
            // becomes DuplicateIdException.
            if (index < 0 || index > Count) throw new ArgumentOutOfRangeException(nameof(index));

            try
            {
                // The handler is attached only after storage succeeds, so a rejected item is left
                // unsubscribed.
                InsertItem(index, item);

                if (item.ID.CanBeChanged) 
                    item.PropertyChanging += PropertyChanging;
            }
            catch (ArgumentException)
            {
                // Any ArgumentException from InsertItem is reported as a duplicate ID.
                throw new DuplicateIdException(item.ID);
            }
        }

        public override bool Remove([NotNull] TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            int index = GetIndexForId(item.ID);
            // Reference comparison: a different object with the same ID does not count as present,
            // so it is neither removed nor found.
            if (index >= 0 && (object)GetItemByIndex(index) == (object)item)
            {
                RemoveAt(index);
                return true;
            }

            return false;
        }

        public override void RemoveAt(int index)
        {
            TItem removingItem = GetItemByIndex(index);

            // Detaches the handler before removal, so the removed item no longer rekeys this
            // collection.
            if (removingItem.ID.CanBeChanged) 
                removingItem.PropertyChanging -= PropertyChanging;

            RemoveItemAt(index);
        }

        public override int IndexOf([NotNull] TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            int index = GetIndexForId(item.ID);
            if (index >= 0 && (object)GetItemByIndex(index) == (object)item)
            {
                return index;
            }

            return -1;
        }

        public override bool Contains([NotNull] TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            return IndexOf(item) >= 0;
        }

        public override bool ContainsId(TID id)
        {
            return GetIndexForId(id) >= 0;
        }

        public override TItem GetItemById([NotNull] TID id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));

            int index = GetIndexForId(id);
            // A missing ID gives default(TItem), which is null for reference types, rather than an
            // exception.
            if (index < 0) return default(TItem);

            return GetItemByIndex(index);
        }

        public override bool KeepsStrictItemsOrder => true;

        public override TItem this[int index]
        {
            get { return GetItemByIndex(index); }
            // Items are placed only by Insert; replacing one in place is not supported.
            set { throw new NotSupportedException(); }
        }

        #region IMonUniqueObjectOrderedCollection

        void IMonUniqueObjectCollection<TID, TItem>.AddItem(TItem item) => Add(item);

        MonRemoveItemResult IMonUniqueObjectCollection<TID, TItem>.RemoveItem(TItem item)
        {
            var index = IndexOf(item);
            if (index < 0)
                return MonRemoveItemResult.NoEffect;

            RemoveAt(index);
            // Reports the index the item held before removal.
            return new MonRemoveItemResult(true, index);
        }

        IEnumerable<TItem> IMonUniqueObjectCollection<TID, TItem>.Items => Items;

        void IMonUniqueObjectOrderedCollection<TID, TItem>.InsertItem(int index, TItem item) => Insert(index, item);

        void IMonUniqueObjectOrderedCollection<TID, TItem>.InsertSpan(int index, IEnumerable<TItem> items)
        {
            // Incrementing the index keeps the span in input order: inserting A, B, C at 2 puts
            // them at 2, 3 and 4.
            foreach (var item in items)
                Insert(index++, item);
        }

        void IMonUniqueObjectOrderedCollection<TID, TItem>.RemoveItemAt(int index) => RemoveAt(index);

        void IMonUniqueObjectOrderedCollection<TID, TItem>.RemoveSpan(int index, int count)
        {
            // Later items shift down after each removal, so removing at the same index count times
            // clears the span. For example, index 1 with count 3 removes the items first at 1, 2
            // and 3.
            for (var i = 0; i < count; i++)
                RemoveAt(index);
        }

        int IMonUniqueObjectOrderedCollection<TID, TItem>.IndexOfItem(TItem target) => IndexOf(target);

        TItem IMonUniqueObjectOrderedCollection<TID, TItem>.GetItemByIndex(int index) => GetItemByIndex(index);

        /// <summary>
        /// Copies into a new list, so later changes to the collection do not alter the returned
        /// span.
        /// </summary>
        IList<TItem> IMonUniqueObjectOrderedCollection<TID, TItem>.GetSpan(int index, int count) =>
            Enumerable.Range(index, count).Select(GetItemByIndex).ToList();

        #endregion
    }
}
