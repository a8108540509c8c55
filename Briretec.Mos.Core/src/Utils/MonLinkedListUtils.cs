using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Searches in linked lists kept sorted by a key.
    /// </summary>
    public static class MonLinkedListUtils
    {
        /// <summary>
        /// Finds value in a list sorted by the extracted key. Found: the index and node of the
        /// item. Not found: the complement of the index where the value belongs, and the node it
        /// goes before (null when it belongs at the end).
        /// </summary>
        public static (int Index, LinkedListNode<T> Node) BinarySearch<T, TKey>(this LinkedList<T> list, TKey value,
            IComparer<TKey> comparer, Func<T, TKey> extract)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));
            if (comparer == null) throw new ArgumentNullException(nameof(comparer));
            if (extract == null) throw new ArgumentNullException(nameof(extract));

            var index = 0;
            for (var node = list.First; node != null; node = node.Next, index++)
            {
                var result = comparer.Compare(extract(node.Value), value);
                if (result == 0) return (index, node);
                if (result > 0) return (~index, node);
            }

            return (~index, null);
        }
    }
}
