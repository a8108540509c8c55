using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Ordered id-keyed list with a hash lookup by id; each item keeps its own position in the
    /// list through its index info, so finding the index of an id needs no search.
    /// </summary>
    public sealed class MonHashedCollection<TID, TItem> : MonIdentifiedObjectStrictOrderCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>, IMonIndexInfoProvider
    {
        private readonly List<TItem> _items = new List<TItem>();
        private readonly Dictionary<TID, TItem> _byId = new Dictionary<TID, TItem>();
        private readonly IComparer<TID> _comparer;

        public MonHashedCollection(IEnumerable<TItem> items, IComparer<TID> comparer)
        {
            _comparer = comparer;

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
            _byId.Add(item.ID, item);
            _items.Insert(index, item);
            Renumber(index);
        }

        protected override void RemoveItemAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            _byId.Remove(item.ID);
            item.Index?.Reset(this);
            Renumber(index);
        }

        public override int GetIndexForId(TID id)
        {
            if (id == null || !_byId.TryGetValue(id, out var item))
                return -1;

            var index = item.Index?.Get(this) ?? -1;
            // Falls back to a search when the item keeps no index for this collection.
            return index >= 0 ? index : _items.IndexOf(item);
        }

        protected override void ClearItems()
        {
            foreach (var item in _items)
                item.Index?.Reset(this);

            _items.Clear();
            _byId.Clear();
        }

        protected override void ChangeItemIdOrThrow(TID oldId, TID newId)
        {
            if (!_byId.TryGetValue(oldId, out var item))
                return;

            _byId.Add(newId, item);
            _byId.Remove(oldId);
        }

        protected override IEnumerable<TItem> Items => _items;

        public override int Count => _items.Count;

        public override IEnumerable<TID> SortedIds => _items.Select(x => x.ID).OrderBy(x => x, _comparer ?? Comparer<TID>.Create((a, b) => a.CompareTo(b))).ToArray();

        private void Renumber(int from)
        {
            for (var i = from; i < _items.Count; i++)
                _items[i].Index?.Set(this, i);
        }
    }
}
