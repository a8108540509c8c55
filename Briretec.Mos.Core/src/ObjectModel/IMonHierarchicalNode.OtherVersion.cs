using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel
{

    /// <summary>
    /// Defines the structure node.
    /// </summary>
    public interface IMonHierarchicalNode<TItem>
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        IEnumerable<TItem> Items { get; }
        /// <summary>
        /// Returns false when nothing was removed.
        /// </summary>
        bool Remove(TItem item);
        /// <summary>
        /// Returns false when the item was not added.
        /// </summary>
        bool Add(TItem item);
    }
}
