using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Id-keyed collection without positions, held in a dictionary.
    /// </summary>
    public sealed class MonUnorderedDictionary<TID, TItem> : MonIdentifiedObjectUnorderedCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        private readonly Dictionary<TID, TItem> _items = new Dictionary<TID, TItem>();

        public MonUnorderedDictionary(IEnumerable<TItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                    AddItem(item);
            }
        }

        /// <summary>
        /// A duplicate id throws ArgumentException.
        /// </summary>
        protected override void AddItem(TItem item) => _items.Add(item.ID, item);

        protected override void RemoveItem(TItem item) => _items.Remove(item.ID);

        public override TItem GetItemById(TID id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            return _items.TryGetValue(id, out var item) ? item : default;
        }

        protected override void ClearItems() => _items.Clear();

        protected override void ChangeItemIdOrThrow(TID oldId, TID newId)
        {
            if (!_items.TryGetValue(oldId, out var item))
                return;

            _items.Add(newId, item);
            _items.Remove(oldId);
        }

        protected override IEnumerable<TItem> Items => _items.Values;

        public override int Count => _items.Count;
    }
}
