using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A node of the object hierarchy
    /// </summary>
    /// <typeparam name="TItem">Type of child items</typeparam>
    public interface IMonHierarchicalNode<TItem>
    {
        /// <summary>
        /// Occurs when child items have been changed
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<TItem>> ChildItemsChanged;
    }
}
