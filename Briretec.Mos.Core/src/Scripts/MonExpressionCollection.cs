/*
 * Holds the expressions of one expression group, keyed by text identifier and kept in order. When
 * an expression is added explicitly, it is checked against the collection that holds the owning
 * group, using the rule that rejects a group with the same identifier.
 */
namespace Briretec.Mos.Core.Scripts
{
    using System.Collections.Generic;
    using ObjectModel;
    using Properties;
    using Utils;

    public sealed class MonExpressionCollection : MonOrderedObjectContainer<MonTextId, MonExpression, IMonExpressionGroup>
    {
        internal MonExpressionCollection(IMonExpressionGroup owner, [CanBeNull] IEnumerable<MonExpression> items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        protected override void BeforeAddInterceptor(MonExpression item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);

            // Only explicit additions run this check. Other additions go through the base checks
            // alone.
            if (@explicit)
            {
                // Reaches the collection that contains the owner group, so the new expression's
                // identifier is compared with that group's siblings.
                var collection = ((IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>)Owner).Collection;
                MonMosUtils.BeforeAddInterceptorHelper(item, collection, MonExpression.ThrowIfGroupWithSameIdExists);
            }
        }
    }
}
