using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Thread-safe cache that keeps at most the given number of entries; when full, the entry
    /// used longest ago is dropped to make room.
    /// </summary>
    public class MonLruCache<TKey, TValue>
    {
        private readonly int _capacity;
        private readonly Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value)>> _items;
        private readonly LinkedList<(TKey Key, TValue Value)> _usage = new LinkedList<(TKey Key, TValue Value)>();
        private readonly object _lock = new object();

        public MonLruCache(int capacity)
        {
            if (capacity <= 0) throw new ArgumentOutOfRangeException(nameof(capacity));

            _capacity = capacity;
            _items = new Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value)>>(capacity);
        }

        /// <summary>
        /// Returns the cached value of the key, or creates, stores and returns it. The factory runs
        /// under the cache lock, so it runs once per missing key.
        /// </summary>
        public TValue GetOrAdd(TKey key, Func<TKey, TValue> factory)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));

            lock (_lock)
            {
                if (_items.TryGetValue(key, out var node))
                {
                    // The most recently used entry stays at the head of the list.
                    _usage.Remove(node);
                    _usage.AddFirst(node);
                    return node.Value.Value;
                }

                var value = factory(key);

                if (_items.Count >= _capacity)
                {
                    var last = _usage.Last;
                    _usage.RemoveLast();
                    _items.Remove(last.Value.Key);
                }

                _items.Add(key, _usage.AddFirst((key, value)));
                return value;
            }
        }
    }
}
