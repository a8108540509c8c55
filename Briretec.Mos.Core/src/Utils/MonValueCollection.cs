using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// A read-only list compared by value: two collections are equal when they hold equal items in
    /// the same order, and equal collections have equal hash codes.
    /// </summary>
    public sealed class MonValueCollection<T> : IReadOnlyList<T>, IEquatable<MonValueCollection<T>>
    {
        private readonly T[] _items;

        public MonValueCollection(IEnumerable<T> items)
        {
            _items = items?.ToArray() ?? Array.Empty<T>();
        }

        public T this[int index] => _items[index];

        public int Count => _items.Length;

        public bool Equals(MonValueCollection<T> other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return _items.SequenceEqual(other._items, EqualityComparer<T>.Default);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonValueCollection<T>);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var item in _items)
            {
                hash.Add(item);
            }

            return hash.ToHashCode();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
