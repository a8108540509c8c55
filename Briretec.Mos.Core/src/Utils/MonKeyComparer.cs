using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Compares items by a key taken from each item, in ascending or descending key order. Without a
    /// key comparer the default comparer of the key type is used; items with equal keys are ordered
    /// by the next comparer when one is given. A null item sorts before any other item.
    /// </summary>
    public class MonKeyComparer<T, TKey> : IComparer<T>
    {
        private readonly Func<T, TKey> _extract;
        private readonly IComparer<TKey> _keyComparer;
        private readonly IComparer<T> _nextComparer;
        private readonly MonCompareMode _mode;

        public MonKeyComparer(Func<T, TKey> extract)
            : this(extract, null)
        {
        }

        public MonKeyComparer(Func<T, TKey> extract, IComparer<TKey> keyComparer)
            : this(extract, keyComparer, null, MonCompareMode.Ascending)
        {
        }

        public MonKeyComparer(Func<T, TKey> extract, IComparer<TKey> keyComparer, IComparer<T> nextComparer, MonCompareMode mode)
        {
            _extract = extract ?? throw new ArgumentNullException(nameof(extract));
            _keyComparer = keyComparer ?? Comparer<TKey>.Default;
            _nextComparer = nextComparer;
            _mode = mode;
        }

        public int Compare(T x, T y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            var result = _keyComparer.Compare(_extract(x), _extract(y));
            if (result == 0 && _nextComparer != null)
            {
                result = _nextComparer.Compare(x, y);
            }

            return _mode == MonCompareMode.Descending ? -result : result;
        }
    }
}
