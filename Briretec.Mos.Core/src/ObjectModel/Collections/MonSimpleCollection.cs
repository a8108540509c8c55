using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Ordered id-keyed list for few items: ids are found by a search along the list.
    /// </summary>
    public sealed class MonSimpleCollection<TID, TItem> : MonIdentifiedObjectStrictOrderCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        private readonly List<TItem> _items = new List<TItem>();

        public MonSimpleCollection(IEnumerable<TItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                    InsertItem(_items.Count, item);
            }
        }

        protected override TItem GetItemByIndex(int index) => _items[index];

        /// <summary>
        /// A duplicate id throws ArgumentException before anything changes.
        /// </summary>
        protected override void InsertItem(int index, TItem item)
        {
            if (GetIndexForId(item.ID) >= 0)
                throw new System.ArgumentException(nameof(item));

            _items.Insert(index, item);
        }

        protected override void RemoveItemAt(int index) => _items.RemoveAt(index);

        public override int GetIndexForId(TID id)
        {
            for (var i = 0; i < _items.Count; i++)
            {
                if (_items[i].ID == id)
                    return i;
            }

            return -1;
        }

        protected override void ClearItems() => _items.Clear();

        protected override void ChangeItemIdOrThrow(TID oldId, TID newId)
        {
            if (oldId != newId && GetIndexForId(newId) >= 0)
                throw new System.ArgumentException(nameof(newId));
        }

        protected override IEnumerable<TItem> Items => _items;

        public override int Count => _items.Count;

        public override IEnumerable<TID> SortedIds => _items.Select(x => x.ID).OrderBy(x => x, Comparer<TID>.Create((a, b) => a.CompareTo(b))).ToArray();
    }
}
