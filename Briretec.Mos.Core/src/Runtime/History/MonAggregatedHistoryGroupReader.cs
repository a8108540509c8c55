using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// A history reader that reads items in groups: items with the same group key and continue
    /// point share a group of at most <see cref="GroupSize"/> items, and inside a group they are
    /// listed by their aggregation key, so one set of queries serves each list.
    /// </summary>
    public abstract class MonAggregatedHistoryGroupReader<TGroupKey, TAggregationKey, TItem, TAddress> :
        MonHistoryReader<MonAggregatedHistoryGroup<TGroupKey, TAggregationKey, TItem, TAddress>>
        where TItem : MonFixedHistoryItem<TAddress>
        where TAddress : IMonHistoryAddressPrototype
    {
        protected MonAggregatedHistoryGroupReader(IMonRuntimeObject owner) : base(owner)
        {
        }

        /// <summary>
        /// The most items one group holds; 0 or less puts no limit.
        /// </summary>
        protected abstract int GroupSize { get; }

        protected abstract TItem GetFixedItem(int opcIndex, IAggregateCalculator calculator, MonHistoryContinuePoint startFrom, IMonHistoryItemInfoProvider item);

        protected abstract TGroupKey GetGroupKey(TItem item);

        protected abstract TAggregationKey GetAggregationKey(TItem item);

        protected override IReadOnlyList<MonAggregatedHistoryGroup<TGroupKey, TAggregationKey, TItem, TAddress>> BuildGroupsCore(
            IEnumerable<(int, IMonHistoryItemInfoProvider, IAggregateCalculator, MonHistoryContinuePoint)> itemsToRead)
        {
            // Items are kept in the order they came, first by group key and continue point.
            var buckets = new List<(TGroupKey Key, MonHistoryContinuePoint ContinuePoint, List<TItem> Items)>();
            var keyComparer = EqualityComparer<TGroupKey>.Default;

            foreach (var (opcIndex, info, calculator, continuePoint) in itemsToRead)
            {
                var item = GetFixedItem(opcIndex, calculator, continuePoint, info);
                var key = GetGroupKey(item);

                var index = buckets.FindIndex(x => keyComparer.Equals(x.Key, key) && Equals(x.ContinuePoint, continuePoint));
                if (index < 0)
                {
                    buckets.Add((key, continuePoint, new List<TItem> { item }));
                }
                else
                {
                    buckets[index].Items.Add(item);
                }
            }

            var groups = new List<MonAggregatedHistoryGroup<TGroupKey, TAggregationKey, TItem, TAddress>>();
            var aggregationComparer = EqualityComparer<TAggregationKey>.Default;
            var size = GroupSize;

            foreach (var bucket in buckets)
            {
                var chunks = size > 0 ? bucket.Items.Chunk(size) : new[] { bucket.Items.ToArray() };
                foreach (var chunk in chunks)
                {
                    var lists = new List<(TAggregationKey Key, List<TItem> Items)>();
                    foreach (var item in chunk)
                    {
                        var aggregationKey = GetAggregationKey(item);
                        var index = lists.FindIndex(x => aggregationComparer.Equals(x.Key, aggregationKey));
                        if (index < 0)
                        {
                            lists.Add((aggregationKey, new List<TItem> { item }));
                        }
                        else
                        {
                            lists[index].Items.Add(item);
                        }
                    }

                    groups.Add(new MonAggregatedHistoryGroup<TGroupKey, TAggregationKey, TItem, TAddress>(
                        bucket.Key, bucket.ContinuePoint,
                        lists.Select(x => (x.Key, (IReadOnlyList<TItem>)x.Items)).ToList()));
                }
            }

            return groups;
        }
    }
}
