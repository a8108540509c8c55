/*
 * A hashed collection of time series keyed by text id and owned by a group. Explicit adds also
 * check the item against the collection of groups reached through the owner, using
 * MonTimeSeries.ThrowIfTimeSeriesGroupWithSameIdExists as the check.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries
{
    public sealed class MonTimeSeriesCollection : MonOrderedObjectContainer<MonTextId, MonTimeSeries, IMonTimeSeriesGroup>
    {
        public MonTimeSeriesCollection(IMonTimeSeriesGroup owner, IEnumerable<MonTimeSeries> items) : base(owner, items, MonInternalCollectionKind.HashedCollection) {}

        protected override void BeforeAddInterceptor(MonTimeSeries item, bool @explicit) {
            base.BeforeAddInterceptor(item, @explicit);
            // Implicit adds skip the group check. The owner cast throws if the owner is not a
            // hierarchical node.
            if (@explicit) {
                IMonObjectCollection<MonTextId, IMonTimeSeriesGroup> groups = ((IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>)Owner).Collection;
                MonMosUtils.BeforeAddInterceptorHelper<MonTimeSeries, IMonTimeSeriesGroup>(item, groups, MonTimeSeries.ThrowIfTimeSeriesGroupWithSameIdExists);
            }
        }
    }
}
