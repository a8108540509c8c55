/*
 * Stores a tag group's child groups in an ordered, hashed container keyed by MonTextId, and checks
 * explicitly added groups against the owner's tags.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Tags
{
    public class MonTagGroupCollection : MonOrderedObjectContainer<MonTextId, IMonTagGroup, IMonTagGroup>
    {
        internal MonTagGroupCollection(IMonTagGroup owner, [CanBeNull] IEnumerable<IMonTagGroup> items = null)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        protected override void BeforeAddInterceptor(IMonTagGroup item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);

            if (@explicit)
            {
                // Only explicit adds reach this point, and Owner must implement the internal
                // hierarchical node interface for tags, or this cast throws InvalidCastException.
                IMonObjectCollection<MonTextId, MonTag> tags = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)Owner).Collection;

                MonMosUtils.BeforeAddInterceptorHelper(item, tags, MonTagGroup.ThrowIfTagWithSameIdExists);
            }
        }
    }
}
