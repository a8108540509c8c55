using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// The items of a sorted collection found by a search.
    /// </summary>
    public sealed class MonSubsetView<TItem>
    {
        public MonSubsetView(IReadOnlyList<TItem> subset)
        {
            Subset = subset ?? throw new ArgumentNullException(nameof(subset));
        }

        public IReadOnlyList<TItem> Subset { get; }

        public bool HasSubset => Subset.Count > 0;

        /// <summary>
        /// Number of items found, to size the collections built from them.
        /// </summary>
        public int Capacity => Subset.Count;
    }
}
