using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Provides indexed access to unique objects from a collection
    /// </summary>
    /// <typeparam name="TID">Type of object identifier</typeparam>
    /// <typeparam name="TItem">Type of collection items</typeparam>
    public interface IMonUniqueObjectOrderedCollection<TID, TItem> : IMonUniqueObjectCollection<TID, TItem> where TID : MonIdBase where TItem : IMonUniqueObject<TID>
    {        
        /// <summary>
        /// Inserts an item to the specified index in the collection
        /// </summary>        
        /// <param name="index">The zero-based index at which item should be inserted</param>
        /// <param name="item">A item to insert</param>
        void InsertItem(int index, TItem item);

        /// <summary>
        /// Inserts a span of items to the specified index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which span should be inserted</param>
        /// <param name="items">The range of items</param>
        void InsertSpan(int index, IEnumerable<TItem> items);

        /// <summary>
        /// Removes an item from this collection at the specified index
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove</param>
        void RemoveItemAt(int index);

        /// <summary>
        /// Removes a span of items from this collection starting at the specified index
        /// </summary>
        /// <param name="index">The zero-based starting index of the span to remove</param>
        /// <param name="count">The number of items to remove</param>
        void RemoveSpan(int index, int count);

        /// <summary>
        /// Gets an index by the specified item value
        /// </summary>
        /// <param name="target">An item to get an index</param>
        /// <returns>An item's index or -1 if not found</returns>
        int IndexOfItem(TItem target);

        /// <summary>
        /// Gets an item by the specified index
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <returns>An item</returns>
        TItem GetItemByIndex(int index);

        /// <summary>
        /// Gets an index by the specified identifier
        /// </summary>
        /// <param name="id">An item identifier</param>
        /// <returns>An item's index or -1 if not found</returns>
        int GetIndexForId(TID id);

        /// <summary>
        /// Gets the specified range of items
        /// </summary>
        /// <param name="index">The zero-based index of items to get</param>
        /// <param name="count">The number of items to get</param>
        /// <returns>The range of items</returns>
        IList<TItem> GetSpan(int index, int count);
    }
}
