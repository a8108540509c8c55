/*
 * Holds the store providers of a MonStoreManager, keyed by MonTextId, by handing the owner and
 * items to the ordered container base as a simple collection.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Stores
{
    public sealed class MonStoreProviderCollection : MonOrderedObjectContainer<MonTextId, IMonStoreProvider, MonStoreManager>
    {
        public MonStoreProviderCollection(MonStoreManager owner, IEnumerable<IMonStoreProvider> items) 
            : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
