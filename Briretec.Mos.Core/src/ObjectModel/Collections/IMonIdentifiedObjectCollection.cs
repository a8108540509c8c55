using Briretec.Mos.Core.Annotations;
using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Collection of items that are identified by a key - the ID
    /// </summary>
    /// <typeparam name="TID">The type of the ID</typeparam>
    /// <typeparam name="TItem">The type of the items into the collections</typeparam>
    public interface IMonIdentifiedObjectCollection<TID, TItem> : IList<TItem> where TID : MonIdBase
    {
        /// <summary>
        /// Indicates whether specified ID already exists in the collection
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>True if exists, false otherwise</returns>
        bool ContainsId(TID id);

        /// <summary>
        /// Gets an item that match the specified ID
        /// </summary>
        /// <param name="id">The item ID</param>
        /// <returns>The item if matching, otherwise null</returns>
        [CanBeNull]
        TItem GetItemById(TID id);

        /// <summary>
        /// Orders ID in accordance with Comparer. The ID are sorted by the associated item not the ID itself.
        /// </summary>
        IEnumerable<TID> SortedIds { get; }

        /// <summary>
        /// Indicates whether update by key is allowed.
        /// <remarks>If true, it means the key IS NOT bound to storing item, and might be changed during update</remarks>
        /// <example>One such case would be editing multiple devices on scope/schema level, where we do not want to restrict the user to modify ID's</example>
        /// </summary>
        bool UseMutableId { get; }

        /// <summary>
        /// Indicates whether the collection should keep strict items order
        /// </summary>
        /// <remarks>
        /// If set to true the collection will keep strict order of the items. The sorting/comparing mechanism is
        /// completely ignored. Example where this becomes necessary is for scripts where the order of execution
        /// matters.
        ///
        /// Please note that when it is set strict they cannot be used as sorted collection or dictionary - the approach
        /// is to manually keep the arrangements.
        ///
        /// Such collections make sense only in combination with mutable ID because the key itself may be used to order the items.
        /// In case of read-only keys setting this to true is undefined.
        /// </remarks>
        bool KeepsStrictItemsOrder { get; }
    }
}
