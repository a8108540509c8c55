/*
 * Keeps the ordered tuples of one MonInfluxConnectorTagAddress, keyed by MonUidId, on top of the
 * shared ordered container.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// Represents the collection of the <see cref="MonInfluxConnectorTagAddressTuple"/> objects for the influx.
    /// </summary>
    public sealed class MonInfluxConnectorAddressTupleCollection : 
        MonOrderedObjectContainer<MonUidId, MonInfluxConnectorTagAddressTuple, MonInfluxConnectorTagAddress>
    {
        /// <summary>
        /// Passes the owner and the possibly null items to the base container as a simple
        /// collection, adding no logic of its own.
        /// </summary>
        internal MonInfluxConnectorAddressTupleCollection(MonInfluxConnectorTagAddress owner, [CanBeNull] IEnumerable<MonInfluxConnectorTagAddressTuple>  items)
            : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
