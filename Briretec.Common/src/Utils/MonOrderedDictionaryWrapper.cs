/*
 * Adapts the non-generic OrderedDictionary to IDictionary. Entries stay in insertion order, and
 * keys and values are cast back to the generic types on every read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

// ReSharper disable CheckNamespace
namespace Briretec.Common.Utils
// ReSharper restore CheckNamespace
{
	public class MonOrderedDictionaryWrapper<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly OrderedDictionary _underlying;

		public MonOrderedDictionaryWrapper(IEnumerable<KeyValuePair<TKey, TValue>> items)
		{
			// A known count presizes the storage, while null, empty or plain sequences get the
			// default capacity.
			if (items is ICollection<KeyValuePair<TKey, TValue>> icollection && icollection.Count > 0)
			{
				_underlying = new OrderedDictionary(icollection.Count);
			}
			else if (items is ICollection collection && collection.Count > 0)
			{
				_underlying = new OrderedDictionary(collection.Count);
			}
			else
			{
				_underlying = new OrderedDictionary();
			}

			if (items != null)
			{
				foreach (var item in items)
				{
					// A repeated or null key makes Add throw.
					_underlying.Add(item.Key, item.Value);
				}
			}
		}

		public MonOrderedDictionaryWrapper() : this(null)
		{
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			foreach (DictionaryEntry de in _underlying)
			{
				yield return new KeyValuePair<TKey, TValue>((TKey)de.Key, (TValue)de.Value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(TKey key, TValue value)
		{
			_underlying.Add(key, value);
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			_underlying.Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_underlying.Clear();
		}

		public bool Contains(TKey key)
		{
			return _underlying.Contains(key);
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			// Only the key is checked, so a pair with a different value still counts as contained.
			return _underlying.Contains(item.Key);
		}

		public bool ContainsKey(TKey key)
		{
			return _underlying.Contains(key);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			foreach (var item in this)
			{
				array[arrayIndex++] = item;
			}
		}

		public bool Remove(TKey key)
		{
			// OrderedDictionary.Remove returns nothing and ignores absent keys, so a changed count
			// is the only sign that an entry was removed.
			var count = _underlying.Count;
			_underlying.Remove(key);
			return count != _underlying.Count;
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			var count = _underlying.Count;
			_underlying.Remove(item.Key);
			return count != _underlying.Count;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			if (_underlying.Contains(key))
			{
				value = (TValue)_underlying[key];
				return true;
			}
			value = default(TValue);
			return false;
		}

		public int Count => _underlying.Count;

		public bool IsReadOnly => false;

		/// <summary>
		/// Reads by position. When TKey is int, C# overload rules pick this indexer, so int keys
		/// must be looked up through TryGetValue.
		/// </summary>
		public TValue this[int index] => (TValue)_underlying[index];

		public TValue this[TKey key]
		{
			// A missing key reads as null, which fails to unbox for value types. Setting a key
			// replaces its value in place or appends a new entry.
			get => (TValue)_underlying[key];
			set => _underlying[key] = value;
		}

		/// <summary>
		/// Keys and Values are array snapshots, so later changes don't show in them and adding to
		/// them throws.
		/// </summary>
		public ICollection<TKey> Keys => _underlying.Keys.Cast<TKey>().ToArray();

		public ICollection<TValue> Values => _underlying.Values.Cast<TValue>().ToArray();
	}
}
