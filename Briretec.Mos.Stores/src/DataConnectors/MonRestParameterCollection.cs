/*
 * Ordered container of REST parameters keyed by MonUidId, attached to its owning MonRestRequester
 * and seeded with the given items as a simple collection.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    public sealed class MonRestParameterCollection : MonOrderedObjectContainer<MonUidId, IMonRestParameter, MonRestRequester>
    {
        public MonRestParameterCollection(MonRestRequester owner, IEnumerable<IMonRestParameter> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
