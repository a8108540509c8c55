using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Index storage of one item: the index the item has in each collection that holds it, keyed
    /// by the collection object. The first keys sit in a small array, so an item that lives in one
    /// or two collections needs no dictionary; any further key goes to a dictionary.
    /// </summary>
    public sealed class MonHybridIndexInfo : IMonIndexInfo
    {
        private readonly object[] _keys;
        private readonly int[] _indices;
        private Dictionary<object, int> _overflow;

        /// <param name="capacity">How many keys are held without a dictionary.</param>
        public MonHybridIndexInfo(uint capacity)
        {
            _keys = new object[capacity];
            _indices = new int[capacity];
        }

        /// <summary>
        /// Returns -1 when no index is kept for the key.
        /// </summary>
        public int Get(object key)
        {
            int slot = FindSlot(key);
            if (slot >= 0)
                return _indices[slot];

            if (_overflow != null && _overflow.TryGetValue(key, out int index))
                return index;

            return -1;
        }

        public void Set(object key, int index)
        {
            int slot = FindSlot(key);
            if (slot >= 0)
            {
                _indices[slot] = index;
                return;
            }

            if (_overflow != null && _overflow.ContainsKey(key))
            {
                _overflow[key] = index;
                return;
            }

            for (int i = 0; i < _keys.Length; i++)
            {
                if (_keys[i] == null)
                {
                    _keys[i] = key;
                    _indices[i] = index;
                    return;
                }
            }

            if (_overflow == null)
                _overflow = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            _overflow[key] = index;
        }

        public bool Reset(object key)
        {
            int slot = FindSlot(key);
            if (slot >= 0)
            {
                _keys[slot] = null;
                _indices[slot] = 0;
                return true;
            }

            return _overflow != null && _overflow.Remove(key);
        }

        /// <summary>
        /// Moves the index kept for the key up by value; a key without an index is left alone.
        /// </summary>
        public void IncrementIndex(object key, int value)
        {
            int slot = FindSlot(key);
            if (slot >= 0)
                _indices[slot] += value;
            else if (_overflow != null && _overflow.TryGetValue(key, out int index))
                _overflow[key] = index + value;
        }

        public void DecrementIndex(object key, int value)
        {
            IncrementIndex(key, -value);
        }

        private int FindSlot(object key)
        {
            if (key == null)
                return -1;

            for (int i = 0; i < _keys.Length; i++)
            {
                if (ReferenceEquals(_keys[i], key))
                    return i;
            }

            return -1;
        }
    }
}
