using System;
using System.Collections.Generic;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Orders and counts the items of sequences.
    /// </summary>
    public static class MonSequenceExtensions
    {
        /// <summary>
        /// Compares two sequences as words are compared: the first pair of items that differ decides,
        /// and a sequence that is the start of the other sorts first.
        /// </summary>
        public static int SequenceCompare<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            if (second == null) throw new ArgumentNullException(nameof(second));

            var comparer = Comparer<T>.Default;
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                while (true)
                {
                    var has1 = e1.MoveNext();
                    var has2 = e2.MoveNext();
                    if (!has1)
                        return has2 ? -1 : 0;
                    if (!has2)
                        return 1;

                    var result = comparer.Compare(e1.Current, e2.Current);
                    if (result != 0)
                        return result;
                }
            }
        }

        /// <summary>
        /// True when exactly one item of the sequence meets the condition; the count stops at the
        /// second match.
        /// </summary>
        public static bool IsOnlyOne<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));

            var count = 0;
            foreach (var item in source)
            {
                if (predicate(item) && ++count > 1)
                    return false;
            }
            return count == 1;
        }
    }
}
