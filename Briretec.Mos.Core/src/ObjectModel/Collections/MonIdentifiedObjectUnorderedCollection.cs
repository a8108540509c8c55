/*
 * ID-unique collection without positions: items are found only by ID, so every index-based member
 * and SortedIds throw NotSupportedException. Derived classes store the items and answer
 * GetItemById. This class checks for null, matches found items by reference, attaches the
 * ID-change handler on add and detaches it on remove.
 */
using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    public abstract class MonIdentifiedObjectUnorderedCollection<TID, TItem> : MonIdentifiedObjectCollectionBase<TID, TItem>, IMonUniqueObjectCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        protected MonIdentifiedObjectUnorderedCollection()
        {
        }

        protected abstract void AddItem([NotNull] TItem item);

        protected abstract void RemoveItem([NotNull] TItem item);

        public override void Add(TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            // Whatever AddItem throws, such as on a duplicate ID, propagates unchanged, and the
            // handler is not attached.
            AddItem(item);
            if (item.ID.CanBeChanged)
                item.PropertyChanging += PropertyChanging;
        }

        public override void Insert(int index, TItem item)
        {
            throw new NotSupportedException();
        }

        public override bool Remove(TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            TItem removedItem = GetItemById(item.ID);
            // Only the very object stored under that ID is removed. Another object that merely
            // shares the ID leaves the collection unchanged, and the method returns false.
            if ((object)removedItem == (object)item)
            {
                if (item.ID.CanBeChanged)
                    item.PropertyChanging -= PropertyChanging;
                
                RemoveItem(item);

                return true;
            }

            return false;
        }

        public override void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public override bool Contains(TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            TItem found = GetItemById(item.ID);
            return (object)item == (object)found;
        }

        public override int IndexOf(TItem item)
        {
            throw new NotSupportedException();
        }

        public override bool ContainsId(TID id)
        {
            // Treats a null result from GetItemById as absent.
            return GetItemById(id) != null;
        }

        public override bool KeepsStrictItemsOrder => false;

        public override TItem this[int index]
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override System.Collections.Generic.IEnumerable<TID> SortedIds => throw new NotSupportedException();

        void IMonUniqueObjectCollection<TID, TItem>.AddItem(TItem item) => Add(item);

        MonRemoveItemResult IMonUniqueObjectCollection<TID, TItem>.RemoveItem(TItem item) =>
            Remove(item) ? new MonRemoveItemResult(true, -1) : MonRemoveItemResult.NoEffect;

        System.Collections.Generic.IEnumerable<TItem> IMonUniqueObjectCollection<TID, TItem>.Items => Items;

    }

}
