/*
 * Holds a tag group's tags in an ordered collection hashed by text id. On explicit adds it also
 * checks each new tag against the owner's collection, using MonTag.ThrowIfGroupWithSameIdExists
 * through the shared helper.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Tags
{
    public class MonTagCollection : MonOrderedObjectContainer<MonTextId, MonTag, IMonTagGroup>
    {
        internal MonTagCollection (IMonTagGroup owner, [CanBeNull] IEnumerable<MonTag> items = null)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        { }

        protected override void BeforeAddInterceptor(MonTag item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);
            // Non-explicit adds run only the base interceptor and skip the id check against
            // groups.
            if (@explicit)
            {
                IMonObjectCollection<MonTextId, IMonTagGroup> ownerCollection = ((IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>)Owner).Collection;
                MonMosUtils.BeforeAddInterceptorHelper<MonTag, IMonTagGroup>(item, ownerCollection, MonTag.ThrowIfGroupWithSameIdExists);
            }
        }
    }
}
