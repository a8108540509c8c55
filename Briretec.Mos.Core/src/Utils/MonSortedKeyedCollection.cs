using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// A collection of items kept sorted by a key taken from each item. Two keys that the comparer
    /// finds equal are the same key, so the collection holds at most one item per key.
    /// </summary>
    public class MonSortedKeyedCollection<TKey, TItem> : IEnumerable<TItem>
    {
        private readonly Func<TItem, TKey> _extract;
        private readonly IComparer<TKey> _comparer;
        private readonly List<TItem> _items = new List<TItem>();
        private MonDictionaryView _view;

        public MonSortedKeyedCollection(Func<TItem, TKey> extract, IComparer<TKey> comparer)
            : this(extract, null, comparer)
        {
        }

        public MonSortedKeyedCollection(Func<TItem, TKey> extract, IEnumerable<TItem> items, IComparer<TKey> comparer)
        {
            _extract = extract ?? throw new ArgumentNullException(nameof(extract));
            _comparer = comparer ?? Comparer<TKey>.Default;

            if (items != null)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
        }

        public int Count => _items.Count;

        /// <summary>
        /// Adds the item at its sorted place; an item whose key is already present is rejected.
        /// </summary>
        public void Add(TItem item)
        {
            var index = Find(_extract(item));
            if (index >= 0)
            {
                throw new ArgumentException("An item with the same key has already been added.", nameof(item));
            }

            _items.Insert(~index, item);
        }

        public bool ContainsKey(TKey key)
        {
            return Find(key) >= 0;
        }

        public bool TryGetValue(TKey key, out TItem item)
        {
            var index = Find(key);
            if (index >= 0)
            {
                item = _items[index];
                return true;
            }

            item = default;
            return false;
        }

        public bool Remove(TKey key)
        {
            var index = Find(key);
            if (index < 0)
            {
                return false;
            }

            _items.RemoveAt(index);
            return true;
        }

        public bool Remove(TItem item)
        {
            var index = Find(_extract(item));
            if (index < 0 || !EqualityComparer<TItem>.Default.Equals(_items[index], item))
            {
                return false;
            }

            _items.RemoveAt(index);
            return true;
        }

        public TItem this[TKey key]
        {
            get
            {
                if (!TryGetValue(key, out var item))
                {
                    throw new KeyNotFoundException();
                }

                return item;
            }
        }

        /// <summary>
        /// A live read-only dictionary over this collection; its keys and values come in sorted
        /// order.
        /// </summary>
        public IReadOnlyDictionary<TKey, TItem> AsDictionaryView()
        {
            return _view ??= new MonDictionaryView(this);
        }

        /// <summary>
        /// Finds the run of items whose part taken by extract equals value, and keeps the ones that
        /// pass filter. The collection must be sorted in an order compatible with comparer on that
        /// part.
        /// </summary>
        public MonSubsetView<TItem> BinarySearchSubsetView<T>(T value, IComparer<T> comparer, Func<TItem, T> extract, Func<TItem, bool> filter = null)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            if (extract == null)
            {
                throw new ArgumentNullException(nameof(extract));
            }

            // The first item that is not smaller than value starts the run.
            var low = _items.BinarySearchFirstStrictlySmaller(value, extract, comparer) + 1;

            var subset = new List<TItem>();
            for (var i = low; i < _items.Count && comparer.Compare(extract(_items[i]), value) == 0; i++)
            {
                if (filter == null || filter(_items[i]))
                {
                    subset.Add(_items[i]);
                }
            }

            return new MonSubsetView<TItem>(subset);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Binary search by key: the index of the item, or the complement of the insertion point.
        /// </summary>
        private int Find(TKey key)
        {
            return _items.BinarySearchIndexOf(key, _extract, _comparer);
        }

        private sealed class MonDictionaryView : IReadOnlyDictionary<TKey, TItem>
        {
            private readonly MonSortedKeyedCollection<TKey, TItem> _owner;

            public MonDictionaryView(MonSortedKeyedCollection<TKey, TItem> owner)
            {
                _owner = owner;
            }

            public TItem this[TKey key] => _owner[key];

            public IEnumerable<TKey> Keys => _owner._items.Select(_owner._extract);

            public IEnumerable<TItem> Values => _owner._items;

            public int Count => _owner.Count;

            public bool ContainsKey(TKey key) => _owner.ContainsKey(key);

            public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TItem value) => _owner.TryGetValue(key, out value);

            public IEnumerator<KeyValuePair<TKey, TItem>> GetEnumerator()
            {
                return _owner._items.Select(x => new KeyValuePair<TKey, TItem>(_owner._extract(x), x)).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
