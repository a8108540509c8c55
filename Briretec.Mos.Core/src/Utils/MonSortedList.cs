using System;
using System.Collections;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// A list kept in the order of its comparer. Items that compare equal stay in the order they
    /// were added. Enumerators support Reset while the list is unchanged.
    /// </summary>
    public class MonSortedList<T> : IEnumerable<T>
    {
        private readonly IComparer<T> _comparer;
        private readonly List<T> _items = new List<T>();

        public MonSortedList(IComparer<T> comparer)
        {
            _comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));
        }

        public void Add(T item)
        {
            // Insert after the last item that does not sort after the new one.
            _items.AddSorted(item, x => x, _comparer);
        }

        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        public int Count => _items.Count;

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
