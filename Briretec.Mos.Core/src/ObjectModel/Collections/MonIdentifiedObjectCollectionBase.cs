/*
 * Base for list-like collections of items with IDs, where each ID stays unique within the
 * collection. Derived classes keep the storage and the lookup by ID. This class watches items
 * whose IDs can change through their PropertyChanging event and asks the derived class to rekey
 * them, turning a clash into DuplicateIdException. Adding an item subscribes the handler, and
 * removal and Clear unsubscribe it, so the collection stops reacting to items it no longer holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Implementation of IList&lt;TItem&gt; where TItem derives from IMonUniqueObject&lt;TID&gt;
    /// </summary>
    /// <remarks>Could be considered as implementation of dictionary</remarks>
    public abstract class MonIdentifiedObjectCollectionBase<TID, TItem> : IList<TItem> 
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        protected MonIdentifiedObjectCollectionBase()
        {
        }

        public abstract void Add(TItem item);

        public void Clear()
        {
            // Handlers are detached before the storage is cleared, while the items can still be
            // enumerated.
            foreach (TItem item in Items)
            {
                if(item.ID.CanBeChanged)
                    item.PropertyChanging -= PropertyChanging;
            }

            ClearItems();
        }

        public abstract void Insert(int index, TItem item);

        public abstract bool Remove(TItem item);

        public abstract void RemoveAt(int index);

        protected abstract void ClearItems();

        public IEnumerator<TItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            // Writes items in the enumeration order of Items, starting at arrayIndex. An array too
            // short for Count items throws IndexOutOfRangeException on the write that overflows.
            foreach (TItem item in Items)
            {
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        protected void PropertyChanging(object sender, MonPropertyChangingEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName != nameof(IMonUniqueObject<TID>.ID)) return;

            try
            {
                var oldId = (TID) e.OldValue;
                var newId = (TID) e.NewValue;
                
                ChangeItemIdOrThrow(oldId, newId);
            }
            catch (ArgumentException)
            {
                // The exception leaves the PropertyChanging handler, so it reaches the code that
                // raised the ID change.
                throw new DuplicateIdException(e.NewValue);
            }
        }

        public void InitializeForItems()
        {
            foreach (TItem item in Items)
            {
                // Subscribes every item in Items. Each call adds another subscription, so calling
                // this twice makes each ID change be handled twice.
                item.PropertyChanging += PropertyChanging;
            }
        }

        public abstract bool Contains(TItem item);

        public abstract int IndexOf(TItem item);

        public abstract bool ContainsId(TID id);

        public abstract TItem GetItemById(TID id);
        
        /// <summary>
        /// Must rekey the item from oldId to newId, and throw ArgumentException when newId is
        /// already taken; PropertyChanging turns that into DuplicateIdException.
        /// </summary>
        protected abstract void ChangeItemIdOrThrow(TID oldId, TID newId);

        protected abstract IEnumerable<TItem> Items { get; }

        public abstract TItem this[int index] { get; set; }

        public abstract int Count { get; }

        public bool IsReadOnly => false;

        public abstract IEnumerable<TID> SortedIds { get; }

        public abstract bool KeepsStrictItemsOrder { get; }
    }

}
