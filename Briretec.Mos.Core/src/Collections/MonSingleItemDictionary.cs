/*
 * IDictionary that holds at most one key/value pair, with emptiness tracked by the _empty flag
 * rather than by the pair itself, so a stored default value is told apart from no entry. Both Add
 * overloads throw once an item is present. The indexer setter replaces the value only for the same
 * key and otherwise falls back to Add. Remove and Clear reset the pair to default, dropping the
 * stored key and value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Collections
{
    public class MonSingleItemDictionary<TKey, TItem> : IDictionary<TKey, TItem>
    {
        public IEnumerator<KeyValuePair<TKey, TItem>> GetEnumerator()
        {
            // When empty, returns an empty sequence; otherwise it enumerates what ToEnumerable
            // returns for the stored pair.
            return _empty ? ((IEnumerable<KeyValuePair<TKey, TItem>>) Array.Empty<KeyValuePair<TKey, TItem>>()).GetEnumerator() : _pair.ToEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Unlike Add(key, value), this overload performs no null check on the key.
        /// </summary>
        public void Add(KeyValuePair<TKey, TItem> pair)
        {
            if (!_empty)
            {
                throw new InvalidOperationException("Dictionary already has item");
            }
            _empty = false;
            _pair = pair;
        }

        public void Add(TKey key, TItem value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            if (!_empty)
            {
                throw new InvalidOperationException("Collection already has item");
            }
            _empty = false;
            _pair = new KeyValuePair<TKey, TItem>(key, value);
        }

        public bool Remove(KeyValuePair<TKey, TItem> item)
        {
            // Matches the whole pair through KeyValuePair's value equality, so both key and value
            // must be equal, not just the key.
            if (!_empty && _pair.Equals(item))
            {
                _empty = true;
                _pair = new KeyValuePair<TKey, TItem>();
                return true;
            }
            return false;
        }

        public bool Remove(TKey key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            if (!_empty)
            {
                // Compares keys by calling Equals on the stored key.
                if (_pair.Key.Equals(key))
                {
                    _empty = true;
                    _pair = new KeyValuePair<TKey, TItem>();
                    return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            _empty = true;
            _pair = new KeyValuePair<TKey, TItem>();
        }

        public bool Contains(KeyValuePair<TKey, TItem> pair)
        {
            return !_empty && _pair.Equals(pair);
        }

        public bool ContainsKey(TKey key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            return !_empty && _pair.Key.Equals(key);
        }

        /// <summary>
        /// Copies at most one element, at arrayIndex. When empty the array is left untouched, and
        /// an out-of-range index throws the array's own IndexOutOfRangeException.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TItem>[] array, int arrayIndex)
        {
            if (!_empty)
            {
                array[arrayIndex] = _pair;
            }
        }

        public bool TryGetValue(TKey key, out TItem value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            if (!_empty)
            {
                if (_pair.Key.Equals(key))
                {
                    value = _pair.Value;
                    return true;
                }
            }
            value = default(TItem);
            return false;
        }

        public TItem this[TKey key]
        {
            get
            {
                TItem item;
                if (TryGetValue(key, out item))
                {
                    return item;
                }
                throw new KeyNotFoundException($"Key '{key}' not found");
            }
            set
            {
                // With the same key, the value is replaced in place. With a different key or when
                // empty, Add runs, so setting d["b"] while d holds "a" throws
                // InvalidOperationException.
                if (!_empty)
                {
                    if (_pair.Key.Equals(key))
                    {
                        _pair = new KeyValuePair<TKey, TItem>(key, value);
                        return;
                    }
                }
                Add(key, value);
            }
        }

        public int Count
        {
            get { return _empty ? 0 : 1; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // Each call builds a fresh array, so Keys and Values are snapshots, and since
                // arrays are fixed-size, adding through them throws NotSupportedException.
                return _empty ? Array.Empty<TKey>() : new TKey[] { _pair.Key };
            }
        }

        public ICollection<TItem> Values
        {
            get
            {
                return _empty ? Array.Empty<TItem>() : new TItem[] { _pair.Value };
            }
        }

        /// <summary>
        /// True means no pair is stored, and _pair then holds only default values.
        /// </summary>
        private bool _empty = true;
        private KeyValuePair<TKey, TItem> _pair;
    }
}
