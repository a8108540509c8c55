using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Reprensents items ordered by some key. Allows to search for a number of items equal to of less than the specified key.
    /// </summary>
    /// <typeparam name="TOrdinalKey">Ordinal value/key type</typeparam>
    /// <typeparam name="TItem">Item type</typeparam>
    public interface IMonOrderedKeyedItems<TOrdinalKey, out TItem> : IEnumerable<TItem>
    {
        /// <summary>
        /// May return null when nothing matches. Callers must check before enumerating.
        /// </summary>
        [CanBeNull]
        IEnumerable<TItem> FindEqualTo([NotNull]TOrdinalKey ordinal);

        /// <summary>
        /// Compares a projected part of each ordinal with the given comparer. extract maps a key to
        /// that part.
        /// </summary>
        [CanBeNull]
        TItem[] FindEqualTo<T>([NotNull] T ordinal, IComparer<T> comparer, System.Func<TOrdinalKey, T> extract);

        /// <summary>
        /// Returns every item whose ordinal is at or below the given one, or null.
        /// </summary>
        [CanBeNull]
        TItem[] FindLessThanOrEqual([NotNull] TOrdinalKey ordinal);

        /// <summary>
        /// Same as the projected FindEqualTo but with a less-than-or-equal match.
        /// </summary>
        [CanBeNull]
        TItem[] FindLessThanOrEqual<T>([NotNull]T ordinal, IComparer<T> comparer, System.Func<TOrdinalKey, T> extract);

        /// <summary>
        /// Has at least one item lesserThan Or equal
        /// </summary>
        /// <returns></returns>
        bool HasLessThanOrEqual(TOrdinalKey ordinal);

        /// <summary>
        /// Number of item in the structure
        /// </summary>
        int Count { get; }
    }
}
