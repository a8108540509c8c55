using System;
using System.Collections;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// A fixed-size view over some positions of an underlying list. Element i of the view is
    /// element indexes[i] of the underlying list, and writes go through to the underlying list.
    /// </summary>
    public sealed class MonArrayMiddleman<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly IList<T> _underlying;
        private readonly IList<int> _indexes;

        public MonArrayMiddleman(IList<T> underlying, IList<int> indexes)
        {
            _underlying = underlying ?? throw new ArgumentNullException(nameof(underlying));
            _indexes = indexes ?? throw new ArgumentNullException(nameof(indexes));
        }

        /// <summary>
        /// A view over all elements of a new underlying array of the given length.
        /// </summary>
        public static MonArrayMiddleman<T> AsUnderlying(int length)
        {
            var indexes = new int[length];
            for (var i = 0; i < length; i++)
            {
                indexes[i] = i;
            }

            return new MonArrayMiddleman<T>(new T[length], indexes);
        }

        public T this[int index]
        {
            get => _underlying[_indexes[index]];
            set => _underlying[_indexes[index]] = value;
        }

        public int Count => _indexes.Count;

        public bool IsReadOnly => false;

        public int IndexOf(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < _indexes.Count; i++)
            {
                if (comparer.Equals(this[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            for (var i = 0; i < _indexes.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public T[] ToArray()
        {
            var result = new T[_indexes.Count];
            CopyTo(result, 0);
            return result;
        }

        // The view has a fixed size, like an array.
        public void Add(T item) => throw new NotSupportedException("The collection has a fixed size.");

        public void Insert(int index, T item) => throw new NotSupportedException("The collection has a fixed size.");

        public bool Remove(T item) => throw new NotSupportedException("The collection has a fixed size.");

        public void RemoveAt(int index) => throw new NotSupportedException("The collection has a fixed size.");

        public void Clear() => throw new NotSupportedException("The collection has a fixed size.");

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < _indexes.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
