/*
 * Keeps key-value pairs in two stores: a hash dictionary for lookup by key, and a list kept
 * ordered by the supplied key comparer for enumeration, positional access and binary searches.
 * Adds go into the dictionary first, so a duplicate key throws before the list is touched. Removal
 * deletes from the dictionary and then finds and drops the matching list entry. Count and lookups
 * read the dictionary, while enumeration, CopyTo, Keys, Values and every search or index method
 * read the sorted list, so each mutation must update both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Utils
{
    public class MonOrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IMonOrderedDictionary<TKey, TValue>
    {
        private readonly IComparer<TKey> _comparer;

        private readonly List<KeyValuePair<TKey, TValue>> _sortedList;

        private readonly Dictionary<TKey, TValue> _dictionary;

        public MonOrderedDictionary(IEnumerable<(TKey Key, TValue Value)> items, IComparer<TKey> comparer, int capacity)
        {
            // A comparer is required; a null one throws here. The two-argument constructor passes
            // a capacity of 0.
            _comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));
            _dictionary = new Dictionary<TKey, TValue>(capacity);
            _sortedList = new List<KeyValuePair<TKey, TValue>>(capacity);
            if (items != null)
            {
                foreach (var tuple in items)
                {
                    // A repeated key in items throws from the dictionary before the pair reaches
                    // the list.
                    _dictionary.Add(tuple.Key, tuple.Value);
                    var item = new KeyValuePair<TKey, TValue>(tuple.Key, tuple.Value);
                    _sortedList.AddSorted(item, x => x.Key, _comparer);
                }
            }
        }

        public MonOrderedDictionary(IEnumerable<(TKey Key, TValue Value)> items, IComparer<TKey> comparer) : this(items, comparer, 0)
        {
        }

        public MonOrderedDictionary(IComparer<TKey> comparer) : this(null, comparer)
        {
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _sortedList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Add(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
            var item = new KeyValuePair<TKey, TValue>(key, value);
            _sortedList.AddSorted(item, x => x.Key, _comparer);
        }

        public void Clear()
        {
            _dictionary.Clear();
            _sortedList.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ContainsKey(item.Key);
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _sortedList.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        public bool Remove(TKey key)
        {
            if (_dictionary.Remove(key))
            {
                // Keys can compare equal under _comparer while still being distinct dictionary
                // keys, so the search can return a range with several entries.
                var range = _sortedList.BinarySearchAll(key, x => x.Key, _comparer);
                if (range == null)
                {
                    throw new ArgumentException("Something went wrong. Couldn't calculate the range");
                }

                int i;
                // A single-entry range is taken as the key itself; a wider range is scanned with
                // Equals to pick the exact key.
                if (range.Count == 1)
                {
                    i = range.StartIndex;
                }
                else
                {
                    i = _sortedList.FindIndex(range.StartIndex, range.Count, kv => Equals(key, kv.Key));
                }

                // If Equals finds no match inside the range, the whole list is scanned as a
                // fallback before giving up.
                if (i < 0)
                {
                    i = _sortedList.FindIndex(kv => Equals(key, kv.Key));
                    if (i < 0)
                    {
                        throw new ArgumentException("Something went wrong. Index lesser than zero");
                    }
                }

                _sortedList.RemoveAt(i);
                return true;
            }

            return false;
        }

        /// <summary>
        /// extract maps each key to the value being searched. Results are only meaningful when the
        /// list's comparer order agrees with comparer applied to the extracted values. Returns a
        /// new list holding the matching slice, or null when nothing matches.
        /// </summary>
        public IList<KeyValuePair<TKey, TValue>> BinarySearchAll<TOrdinal>(TOrdinal value, IComparer<TOrdinal> comparer, Func<TKey, TOrdinal> extract)
        {
            var range = _sortedList.BinarySearchAll(value, x => extract(x.Key), comparer);
            if (range != null)
            {
                return _sortedList.GetRange(range.StartIndex, range.Count);
            }

            return null;
        }
        
        /// <summary>
        /// True when some entry's extracted value compares equal to value.
        /// </summary>
        public bool BinarySearchHas<TOrdinal>(TOrdinal value, IComparer<TOrdinal> comparer, Func<TKey, TOrdinal> extract)
        {
            var index = _sortedList.BinarySearchIndexOf(value, x => extract(x.Key), comparer);
            return index >= 0;
        }

        /// <summary>
        /// Forwards to a search for the first strictly greater entry and returns its index.
        /// </summary>
        public int BinarySearchFirstGreater<TOrdinal>(TOrdinal ordinal, IComparer<TOrdinal> comparer, Func<TKey, TOrdinal> extract)
        {
            return _sortedList.BinarySearchFirstStrictlyGreater(ordinal, x => extract(x.Key), comparer);
        }

        public int BinarySearchFirstStrictlySmaller<TOrdinal>(TOrdinal ordinal, IComparer<TOrdinal> comparer, Func<TKey, TOrdinal> extract)
        {
            return _sortedList.BinarySearchFirstStrictlySmaller(ordinal, x => extract(x.Key), comparer);
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> GetRange(int index, int count)
        {
            return _sortedList.GetRange(index, count);
        }

        /// <summary>
        /// Index is a position in sorted-key order, not in insertion order; out-of-range values
        /// throw from List.
        /// </summary>
        public TKey GetKeyByIndex(int index)
        {
            return _sortedList[index].Key;
        }

        public TValue GetValueByIndex(int index)
        {
            return _sortedList[index].Value;
        }

        public IList<KeyValuePair<TKey, TValue>> BinarySearchBetween<TOrdinal>(TOrdinal low, TOrdinal high, IComparer<TOrdinal> comparer, Func<TKey, TOrdinal> extract)
        {
            return _sortedList.BinarySearchBetween(low, high, x => extract(x.Key), comparer);
        }

        /// <summary>
        /// Read from the dictionary; it matches the list length as long as both stores stay in
        /// step.
        /// </summary>
        public int Count => _dictionary.Count;
        public bool IsReadOnly => false;
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public TValue this[TKey key]
        {
            get => _dictionary[key];
            // Remove then Add, so a replaced value moves to its key's sorted position. For a
            // missing key, Remove returns false and the pair is simply added.
            set
            {
                Remove(key);
                Add(key, value);
            }
        }

        /// <summary>
        /// Builds a new list in sorted order on every access; changing it does not affect this
        /// dictionary.
        /// </summary>
        public ICollection<TKey> Keys => _sortedList.Select(x => x.Key).ToList();

        public ICollection<TValue> Values => _sortedList.Select(x => x.Value).ToList();

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;

        /// <summary>
        /// Exposes the comparer that orders the list, not the dictionary's equality comparer.
        /// </summary>
        public IComparer<TKey> KeyComparer => _comparer;
    }
}
