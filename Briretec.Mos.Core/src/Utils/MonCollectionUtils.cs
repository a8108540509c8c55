using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Helpers for lists, arrays, dictionaries and object collections.
    /// </summary>
    public static class MonCollectionUtils
    {
        /// <summary>
        /// Removes every item of an object collection. The concurrency check names the last item
        /// the caller saw; when the collection has changed since, MonConcurrentAccessException is
        /// thrown and nothing is removed. With the Skip check every item is removed unchecked.
        /// </summary>
        public static void ClearUtils<TID, TItem>([CanBeNull] this IMonObjectCollection<TID, TItem> collection, [NotNull] MonConcurrencyCheck check)
            where TItem : IMonUniqueObject<TID>, IMonTrackingObject
        {
            if (check == null)
            {
                throw new ArgumentNullException(nameof(check));
            }

            if (collection == null || collection.Count == 0)
            {
                return;
            }

            if (check.Index < 0)
            {
                var items = collection.ToArray();
                collection.RemoveItems(items.Select(x => x.ID).ToArray(), items.Select(x => x.Stamp).ToArray());
                return;
            }

            if (check.Index != collection.Count - 1)
            {
                throw new MonConcurrentAccessException();
            }

            collection.RemoveSpan(0, collection.Count, check.Uid);
        }

        /// <summary>
        /// Sets every element of the list to value.
        /// </summary>
        public static void Fill<T>([NotNull] this IList<T> list, T value)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            for (var i = 0; i < list.Count; i++)
            {
                list[i] = value;
            }
        }

        /// <summary>
        /// True for null and for a sequence without items.
        /// </summary>
        public static bool IsEmpty<T>([CanBeNull] this IEnumerable<T> items)
        {
            if (items == null)
            {
                return true;
            }

            if (items is ICollection<T> collection)
            {
                return collection.Count == 0;
            }

            return !items.Any();
        }

        /// <summary>
        /// True when both lists hold equal items in the same order; two nulls are equal.
        /// </summary>
        public static bool CollectionEquals<T>([CanBeNull] IList<T> first, [CanBeNull] IList<T> second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null || first.Count != second.Count)
            {
                return false;
            }

            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < first.Count; i++)
            {
                if (!comparer.Equals(first[i], second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the source from sourceIndex on into destination at destinationIndex, as many
        /// elements as both have room for.
        /// </summary>
        public static void CopyToEx<T>([NotNull] this IList<T> source, int sourceIndex, [NotNull] T[] destination, int destinationIndex)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            var length = Math.Min(source.Count - sourceIndex, destination.Length - destinationIndex);
            CopyToEx(source, sourceIndex, destination, destinationIndex, length);
        }

        public static void CopyToEx<T>([NotNull] this IList<T> source, int sourceIndex, [NotNull] T[] destination, int destinationIndex, int length)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            if (sourceIndex < 0 || destinationIndex < 0 || length < 0 || sourceIndex + length > source.Count || destinationIndex + length > destination.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            if (source is T[] array)
            {
                Array.Copy(array, sourceIndex, destination, destinationIndex, length);
                return;
            }

            for (var i = 0; i < length; i++)
            {
                destination[destinationIndex + i] = source[sourceIndex + i];
            }
        }

        /// <summary>
        /// Returns the value stored under key, or stores newValue under it and returns that.
        /// </summary>
        public static TValue GetOrAddNew<TKey, TValue>([NotNull] this Dictionary<TKey, TValue> dictionary, TKey key, TValue newValue)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            dictionary.Add(key, newValue);
            return newValue;
        }

        public static TValue GetOrAddNew<TKey, TValue>([NotNull] this IDictionary dictionary, TKey key, TValue newValue)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            if (dictionary.Contains(key))
            {
                return (TValue) dictionary[key];
            }

            dictionary.Add(key, newValue);
            return newValue;
        }

        public static void RemoveRange<T>([NotNull] this ICollection<T> collection, [NotNull] IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items.ToArray())
            {
                collection.Remove(item);
            }
        }

        /// <summary>
        /// Takes every element out of the queue, oldest first.
        /// </summary>
        public static T[] DequeueAll<T>([NotNull] this Queue<T> queue)
        {
            if (queue == null)
            {
                throw new ArgumentNullException(nameof(queue));
            }

            var result = queue.ToArray();
            queue.Clear();
            return result;
        }

        /// <summary>
        /// Adds the item and keeps the list at maxSize at most by dropping its oldest items.
        /// </summary>
        public static void AddNoMoreThan<T>([NotNull] this List<T> list, T item, int maxSize)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            list.Add(item);
            Trim(list, maxSize);
        }

        public static void AddNoMoreThan<T>([NotNull] this List<T> list, [NotNull] IEnumerable<T> items, int maxSize)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            list.AddRange(items);
            Trim(list, maxSize);
        }

        /// <summary>
        /// Disposes every item; null items are skipped.
        /// </summary>
        public static void DisposeItems<T>([NotNull] this IEnumerable<T> items) where T : IDisposable
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items.ToArray())
            {
                item?.Dispose();
            }
        }

        /// <summary>
        /// In a list sorted by the extracted key, the index of the first item whose key is greater
        /// than value, or -1 when there is none.
        /// </summary>
        public static int BinarySearchFirstStrictlyGreater<TItem, T>([NotNull] this IList<TItem> list, T value, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var low = 0;
            var high = list.Count;
            while (low < high)
            {
                var middle = low + (high - low) / 2;
                if (comparer.Compare(extract(list[middle]), value) <= 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }

            return low < list.Count ? low : -1;
        }

        /// <summary>
        /// In a list sorted by the extracted key, the index of the last item whose key is smaller
        /// than value, or -1 when there is none.
        /// </summary>
        public static int BinarySearchFirstStrictlySmaller<TItem, T>([NotNull] this IList<TItem> list, T value, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var low = 0;
            var high = list.Count;
            while (low < high)
            {
                var middle = low + (high - low) / 2;
                if (comparer.Compare(extract(list[middle]), value) < 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }

            return low - 1;
        }

        /// <summary>
        /// Cuts the sequence into runs. Each item is added to the aggregate of the current run;
        /// while keep holds for the new aggregate the item joins the run, otherwise the run is
        /// closed and the item starts a new one from seed. Each run is returned with its
        /// aggregate. An item that alone breaks keep still forms a run of its own.
        /// </summary>
        public static IEnumerable<(TAggregate, IEnumerable<TItem>)> GroupWhileAggregating<TItem, TAggregate>(
            [NotNull] this IEnumerable<TItem> source,
            TAggregate seed,
            [NotNull] Func<TAggregate, TItem, TAggregate> add,
            [NotNull] Func<TAggregate, TItem, bool> keep,
            CancellationToken cancellationToken)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (add == null)
            {
                throw new ArgumentNullException(nameof(add));
            }

            if (keep == null)
            {
                throw new ArgumentNullException(nameof(keep));
            }

            var result = new List<(TAggregate, IEnumerable<TItem>)>();
            var run = new List<TItem>();
            var aggregate = seed;

            foreach (var item in source)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var candidate = add(aggregate, item);
                if (run.Count == 0 || keep(candidate, item))
                {
                    run.Add(item);
                    aggregate = candidate;
                    continue;
                }

                result.Add((aggregate, run.ToArray()));
                run = new List<TItem> { item };
                aggregate = add(seed, item);
            }

            if (run.Count > 0)
            {
                result.Add((aggregate, run.ToArray()));
            }

            return result;
        }

        private static void Trim<T>(List<T> list, int maxSize)
        {
            if (maxSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxSize));
            }

            if (list.Count > maxSize)
            {
                list.RemoveRange(0, list.Count - maxSize);
            }
        }
        /// <summary>
        /// A sequence of the one item.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// In a list sorted by the extracted key, the index of an item whose key equals value, or
        /// the bitwise complement of the index where such an item would be inserted.
        /// </summary>
        public static int BinarySearchIndexOf<TItem, T>([NotNull] this IList<TItem> list, T value, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var low = 0;
            var high = list.Count - 1;
            while (low <= high)
            {
                var middle = low + (high - low) / 2;
                var compare = comparer.Compare(extract(list[middle]), value);
                if (compare == 0)
                {
                    return middle;
                }

                if (compare < 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }

            return ~low;
        }

        /// <summary>
        /// Inserts the item into a list sorted by the extracted key, after the items with an equal
        /// key, so the list stays sorted and equal keys keep their insertion order.
        /// </summary>
        public static void AddSorted<TItem, T>([NotNull] this List<TItem> list, TItem item, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var index = list.BinarySearchFirstStrictlyGreater(extract(item), extract, comparer);
            list.Insert(index < 0 ? list.Count : index, item);
        }

        /// <summary>
        /// In a list sorted by the extracted key, the range of the items whose key equals value, or
        /// null when there is none.
        /// </summary>
        public static MonRange BinarySearchAll<TItem, T>([NotNull] this IList<TItem> list, T value, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var first = list.BinarySearchFirstStrictlySmaller(value, extract, comparer) + 1;
            if (first >= list.Count || comparer.Compare(extract(list[first]), value) != 0)
            {
                return null;
            }

            var end = list.BinarySearchFirstStrictlyGreater(value, extract, comparer);
            return new MonRange(first, (end < 0 ? list.Count : end) - first);
        }

        /// <summary>
        /// In a list sorted by the extracted key, the items whose key lies between low and high,
        /// both included; an empty list when there is none.
        /// </summary>
        public static IList<TItem> BinarySearchBetween<TItem, T>([NotNull] this List<TItem> list, T low, T high, [NotNull] Func<TItem, T> extract, [NotNull] IComparer<T> comparer)
        {
            var first = list.BinarySearchFirstStrictlySmaller(low, extract, comparer) + 1;
            var end = list.BinarySearchFirstStrictlyGreater(high, extract, comparer);
            if (end < 0)
            {
                end = list.Count;
            }

            return first < end ? list.GetRange(first, end - first) : new List<TItem>();
        }

        /// <summary>
        /// Drops the items the predicate finds empty and closes the gaps: each dropped item is
        /// handed to discard with its old index, and each kept item that moves is handed to move
        /// with its old and new index. Returns the list of the kept items in their order.
        /// </summary>
        public static List<T> FreeSpace<T>([NotNull] this List<T> list, [NotNull] Func<T, bool> isEmpty,
            [NotNull] Action<T, int, int> move, [NotNull] Action<T, int> discard)
        {
            var result = new List<T>(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                var item = list[i];
                if (isEmpty(item))
                {
                    discard(item, i);
                    continue;
                }

                if (result.Count != i)
                {
                    move(item, i, result.Count);
                }

                result.Add(item);
            }

            return result;
        }
    }
}
