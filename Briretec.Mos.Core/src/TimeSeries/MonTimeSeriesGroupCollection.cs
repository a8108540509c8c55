/*
 * Holds a time-series group's child groups in an ordered, hashed container keyed by text id. Every
 * add runs the base check first. Explicit adds are then also passed to
 * MonMosUtils.BeforeAddInterceptorHelper, together with the owner's time-series collection and the
 * time-series manager's same-id check.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// <see cref="IMonTimeSeriesGroup" />s are collected into instances of this class.
    /// </summary>
    public sealed class MonTimeSeriesGroupCollection : MonOrderedObjectContainer<MonTextId, IMonTimeSeriesGroup,
                                                     IMonTimeSeriesGroup>
    {
        public MonTimeSeriesGroupCollection(IMonTimeSeriesGroup owner, IEnumerable<IMonTimeSeriesGroup> items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        /// <inheritdoc cref="MonOrderedObjectContainer{TId,TColl,TInter}"/>
        protected override void BeforeAddInterceptor(IMonTimeSeriesGroup item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);

            // Only explicit adds get the extra check against the owner's series, so an add with
            // the flag false skips it.
            if(@explicit)
            {
                MonMosUtils.BeforeAddInterceptorHelper(item,
                    ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>)Owner).Collection,
                    MonTimeSeriesManager.ThrowIfTimeSeriesWithSameIdExists);
            }
        }
    }
}
