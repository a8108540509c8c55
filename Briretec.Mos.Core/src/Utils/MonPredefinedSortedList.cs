/*
 * Keeps items ordered by a key taken from each item, with same-key items next to each other. It
 * supports only enumeration, removal and prefix lookups, since nothing can be added after
 * construction. The key extractor and comparer given at construction set the order and drive
 * Remove. FindLessThanOrEqual may use another key, but that key must follow the same order for its
 * binary search to hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Briretec.Mos.Core.Utils
{
    public class MonPredefinedSortedList<TKey, TItem> : IEnumerable<TItem>
    {
        private readonly IComparer<TKey> _comparer;
        private readonly Func<TItem, TKey> _extract;
        private readonly List<TItem> _internalList;

        public MonPredefinedSortedList(Func<TItem, TKey> extract, IComparer<TKey> comparer, IEnumerable<TItem> items)
        {
            _extract = extract ?? throw new ArgumentNullException(nameof(extract));
            _comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));

            if (items != null)
            {
                // Grouping and then stable ordering keeps same-key items in their input order:
                // keys 3,1,3,2 become 1,2,3,3, with the two 3s in the order given.
                _internalList = items
                    .GroupBy(x => extract(x))
                    .OrderBy(x => x.Key, comparer)
                    .SelectMany(x => x)
                    .ToList();
            }
            else
            {
                _internalList = new List<TItem>();
            }
        }

        public MonPredefinedSortedList(Func<TItem, TKey> extract, IComparer<TKey> comparer)
            : this(extract, comparer, null)
        {
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns the prefix whose keys are at most ordinal, null when every item is greater, or
        /// the whole list. For keys 1,2,2,5 and ordinal 2, the first greater item is at index 3, so
        /// the first three items are copied into an array.
        /// </summary>
        public IReadOnlyList<TItem> FindLessThanOrEqual<T>(T ordinal, IComparer<T> comparer, Func<TItem, T> extract)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            if (extract == null)
            {
                throw new ArgumentNullException(nameof(extract));
            }

            int index = MonCollectionUtils.BinarySearchFirstStrictlyGreater(_internalList, ordinal, extract, comparer);
            if (index == 0)
            {
                // All items are greater
                return null;
            }

            // The code treats -1 from the search as meaning that no item is greater.
            int endIndex = index == -1 ? _internalList.Count : index;
            // This branch returns a read-only view over the live internal list rather than a copy,
            // so later removals show through it.
            if (endIndex == _internalList.Count)
            {
                // All items are smaller or equal
                return new ReadOnlyCollection<TItem>(_internalList);
            }

            return _internalList.Take(endIndex).ToArray();
        }

        /// <summary>
        /// Removes this exact instance, compared by reference, by jumping to the first item that is
        /// not smaller than its key and scanning only that key's run. For keys 1,2,2,5 and the
        /// second key-2 item, the last smaller item is at 0, so the scan starts at 1, passes the
        /// other key-2 item and removes at index 2. An equal but distinct object is not removed.
        /// </summary>
        public bool Remove(TItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Find the last item that is smaller than the item
            TKey itemKey = _extract(item);
            int endIndex = MonCollectionUtils.BinarySearchFirstStrictlySmaller(_internalList, itemKey, _extract, _comparer);

            // Get the expected item's position in the list
            int index = -1;
            if (endIndex == -1)
            {
                if (_internalList.Count > 0)
                {
                    index = 0; // First item
                }
            }
            else if (endIndex + 1 < _internalList.Count)
            {
                index = endIndex + 1; // First item greater or equal
            }

            if (index == -1)
            {
                // All items are smaller
                return false;
            }

            // Start from the expected item's position
            for (int i = index; i < _internalList.Count; i++)
            {
                TItem current = _internalList[i];
                if (ReferenceEquals(item, current))
                {
                    // Remove the item from the internal list
                    _internalList.RemoveAt(i);
                    return true;
                }

                // Stop once the items no longer share the target item's key
                if (_comparer.Compare(_extract(current), itemKey) != 0)
                {
                    break;
                }
            }

            return false;
        }
        
        public int Count => _internalList.Count;
    }
}
