using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Index storage of one keyed item: the index the item has in each collection that holds it,
    /// keyed by the collection object.
    /// </summary>
    public sealed class MonSimpleIndexInfo : IMonIndexInfo
    {
        private readonly Dictionary<object, int> _indices = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

        /// <param name="itemKey">The key of the item whose indices are kept.</param>
        public MonSimpleIndexInfo(object itemKey)
        {
            ItemKey = itemKey;
        }

        public object ItemKey { get; }

        /// <summary>
        /// Returns -1 when no index is kept for the key.
        /// </summary>
        public int Get(object key)
        {
            return key != null && _indices.TryGetValue(key, out var index) ? index : -1;
        }

        public void Set(object key, int index)
        {
            _indices[key] = index;
        }

        public bool Reset(object key)
        {
            return key != null && _indices.Remove(key);
        }

        /// <summary>
        /// A key without an index is left alone.
        /// </summary>
        public void IncrementIndex(object key, int value)
        {
            if (key != null && _indices.TryGetValue(key, out var index))
            {
                _indices[key] = index + value;
            }
        }

        public void DecrementIndex(object key, int value)
        {
            IncrementIndex(key, -value);
        }
    }
}
