/*
 * Ordered container of tag-address tuples that belong to one database connector address and are
 * keyed by MonUidId. Only code in this assembly can create one, passing the owner, the initial
 * items and the simple collection kind.
 */
using System.Collections.Generic;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Connectors
{
    public class MonDatabaseConnectorAddressTupleCollection : MonOrderedObjectContainer<MonUidId, IMonDatabaseConnectorTagAddressTuple, IMonDatabaseConnectorAddress>
    {
        internal MonDatabaseConnectorAddressTupleCollection(IMonDatabaseConnectorAddress owner, IEnumerable<IMonDatabaseConnectorTagAddressTuple> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
