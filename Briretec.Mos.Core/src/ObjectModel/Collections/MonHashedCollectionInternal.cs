using System;
using System.Collections;
using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// A list of items in the order they were added, also looked up by a key taken from each item.
    /// Each item's index info keeps the item's position in this collection.
    /// </summary>
    public class MonHashedCollectionInternal<TKey, TItem> : IEnumerable<TItem>
        where TItem : IMonIndexInfoProvider
    {
        private readonly Func<TItem, TKey> _keySelector;
        private readonly List<TItem> _items = new List<TItem>();
        private readonly Dictionary<TKey, TItem> _byKey;

        public MonHashedCollectionInternal(object owner, Func<TItem, TKey> keySelector,
            IEnumerable<TItem> items, IEqualityComparer<TKey> comparer)
        {
            Owner = owner;
            _keySelector = keySelector ?? throw new ArgumentNullException(nameof(keySelector));
            _byKey = new Dictionary<TKey, TItem>(comparer ?? EqualityComparer<TKey>.Default);

            if (items != null)
            {
                foreach (var item in items)
                    Add(item);
            }
        }

        /// <summary>
        /// The object the collection belongs to, or null.
        /// </summary>
        public object Owner { get; }

        public int Count => _items.Count;

        /// <summary>
        /// Appends an item; a key already present throws.
        /// </summary>
        public void Add(TItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            _byKey.Add(_keySelector(item), item);
            _items.Add(item);
            item.Index?.Set(this, _items.Count - 1);
        }

        public bool ContainsKey(TKey key) => _byKey.ContainsKey(key);

        /// <summary>
        /// The item with the key, or the default value when there is none.
        /// </summary>
        public TItem GetItem(TKey key) => _byKey.TryGetValue(key, out var item) ? item : default;

        public TItem GetItemByIndex(int index) => _items[index];

        /// <summary>
        /// Removes count items from index on; the items after them move down.
        /// </summary>
        public void RemoveSpan(int index, int count)
        {
            if (index < 0 || count < 0 || index > _items.Count - count)
                throw new ArgumentOutOfRangeException(nameof(index));

            for (var i = index; i < index + count; i++)
            {
                var item = _items[i];
                _byKey.Remove(_keySelector(item));
                item.Index?.Reset(this);
            }

            _items.RemoveRange(index, count);

            for (var i = index; i < _items.Count; i++)
                _items[i].Index?.Set(this, i);
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
