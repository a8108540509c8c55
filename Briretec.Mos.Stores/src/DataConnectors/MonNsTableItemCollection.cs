using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Represents a collection of the <see cref="IMonNsTableItem"/> instances.
    /// </summary>
    public sealed class MonNsTableItemCollection : MonOrderedObjectContainer<MonUidId, IMonNsTableItem, MonRestRequester>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonNsTableItemCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner of the collection.</param>
        /// <param name="items">The collection of items.</param>
        public MonNsTableItemCollection(MonRestRequester owner, IEnumerable<IMonNsTableItem> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
