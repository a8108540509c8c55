using System.Collections.Generic;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// IMonStructureNode
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    public interface IMonHierarchicalNodeInternal<TItem> : IMonHierarchicalNode<TItem>
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        [JsonIgnore]
        IEnumerable<TItem> Collection { get; }
    }
}
