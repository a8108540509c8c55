/*
 * Holds the child groups of an expression group in a hashed, ordered container. When a group is
 * added explicitly, it also checks that group against the owner's expressions before the add goes
 * ahead.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Scripts
{
    public sealed class MonExpressionGroupCollection : MonOrderedObjectContainer<MonTextId, IMonExpressionGroup, IMonExpressionGroup>
    {
        internal MonExpressionGroupCollection(IMonExpressionGroup owner, [CanBeNull] IEnumerable<IMonExpressionGroup> items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        protected override void BeforeAddInterceptor(IMonExpressionGroup item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);

            // The base interceptor always runs first. Only explicit adds get the extra check
            // against the owner's expressions, with a helper that is given the same-ID expression
            // check.
            if (@explicit)
            {
                // The owner must implement this internal interface, because the cast throws
                // InvalidCastException otherwise.
                var col = ((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)Owner).Collection;

                MonMosUtils.BeforeAddInterceptorHelper(item, col, MonExpressionGroup.ThrowIfExpressionWithSameIdExists);
            }
        }
    }

}
