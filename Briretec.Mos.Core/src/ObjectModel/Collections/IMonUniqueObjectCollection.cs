using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// UniqueObject collection provides the fast and uniquish access to internal data 
    /// </summary>
    /// <typeparam name="TID">Type of object identifier</typeparam>
    /// <typeparam name="TItem">Type of collection items</typeparam>
    public interface IMonUniqueObjectCollection<TID, TItem> : IEnumerable<TItem> where TID : MonIdBase where TItem : IMonUniqueObject<TID>
    {
        /// <summary>
        /// Adds an item to this collection
        /// </summary>
        /// <param name="item">An item to add</param>
        void AddItem([NotNull] TItem item);

        /// <summary>
        /// Removes an item from this collection.
        /// </summary>
        /// <param name="item">An item to remove</param>
        /// <exception cref="MonInternalErrorException">If operation can't be completed</exception>
        MonRemoveItemResult RemoveItem([NotNull] TItem item);

        /// <summary>
        /// Determines whether this collection contains an item with the specific identifier.
        /// </summary>
        /// <param name="id">An item identifier</param>
        /// <returns>True if this object contains an item with the specified identifier, otherwise - False</returns>
        bool ContainsId([NotNull] TID id);

        /// <summary>
        /// Gets an item from the this collection by specific identifier
        /// </summary>
        /// <param name="id">An item identifier</param>
        /// <returns>A found item or null if not found</returns>
        [CanBeNull]
        TItem GetItemById([NotNull] TID id);

        /// <summary>
        /// Initializes the collection that has been deserialized from some source.
        /// </summary>
        void InitializeForItems();

        /// <summary>
        /// Gets all items in the collection
        /// </summary>
        IEnumerable<TItem> Items { get; }

        /// <summary>
        /// Gets the number of items containing in the collection
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets copy of all unsorted IDs of containing items in sorted order.
        /// </summary>
        IEnumerable<TID> SortedIds { get; }
    }
}
