using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// A set that counts how often each equal item was added: the first add stores the item,
    /// later adds of an equal item raise its count and return the stored instance, and the item
    /// leaves the set when its count drops to 0.
    /// </summary>
    public sealed class MonCountingHashSet<T> : IEnumerable<KeyValuePair<T, int>>
    {
        private readonly Dictionary<T, (T Item, int Count)> _items = new Dictionary<T, (T Item, int Count)>();

        /// <summary>
        /// The stored items.
        /// </summary>
        public IEnumerable<T> Keys => _items.Keys;

        /// <summary>
        /// Adds the item or raises the count of the stored equal item.
        /// </summary>
        public MonCountingResult AddOrIncrement(T item)
        {
            if (_items.TryGetValue(item, out var entry))
            {
                entry.Count++;
                _items[entry.Item] = entry;
                return new MonCountingResult(entry.Item, false, entry.Count);
            }

            _items.Add(item, (item, 1));
            return new MonCountingResult(item, true, 1);
        }

        /// <summary>
        /// Lowers the count of the stored equal item and removes it at 0. Returns whether the item
        /// was removed.
        /// </summary>
        public bool RemoveOrDecrement(T item)
        {
            if (!_items.TryGetValue(item, out var entry)) return false;

            if (--entry.Count <= 0)
            {
                _items.Remove(item);
                return true;
            }

            _items[entry.Item] = entry;
            return false;
        }

        /// <summary>
        /// The stored instance equal to the item.
        /// </summary>
        public bool TryGetValue(T item, out T stored)
        {
            if (_items.TryGetValue(item, out var entry))
            {
                stored = entry.Item;
                return true;
            }

            stored = default;
            return false;
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Each stored item with its count.
        /// </summary>
        public IEnumerator<KeyValuePair<T, int>> GetEnumerator()
        {
            return _items.Values.Select(x => new KeyValuePair<T, int>(x.Item, x.Count)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The stored instance, whether it was added now and its count.
        /// </summary>
        public readonly struct MonCountingResult
        {
            public MonCountingResult(T item1, bool isAdded, int count)
            {
                Item1 = item1;
                IsAdded = isAdded;
                Count = count;
            }

            public T Item1 { get; }

            public bool IsAdded { get; }

            public int Count { get; }

            public void Deconstruct(out T item, out bool isAdded)
            {
                item = Item1;
                isAdded = IsAdded;
            }

            public void Deconstruct(out T item, out bool isAdded, out int count)
            {
                item = Item1;
                isAdded = IsAdded;
                count = Count;
            }
        }
    }
}
