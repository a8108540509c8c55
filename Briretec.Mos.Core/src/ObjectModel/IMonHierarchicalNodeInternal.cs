using Briretec.Mos.Core.Annotations;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A node of the object hierarchy which holds a collection of child items
    /// </summary>
    /// <typeparam name="TID">Type of object identifier</typeparam>
    /// <typeparam name="TItem">Type of child items</typeparam>
    public interface IMonHierarchicalNodeInternal<TID, TItem> : IMonHierarchicalNode<TItem> where TID : MonIdBase where TItem : IMonUniqueObject<TID>
    {
        /// <summary>
        /// The collection of child items
        /// </summary>
        [JsonIgnore]
        [CanBeNull]
        IMonObjectCollection<TID, TItem> Collection { get; }
    }
}
