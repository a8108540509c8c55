/*
 * Groups items by a key the caller supplies, then packs those key groups into aggregates whose
 * Count is the number of key groups each holds. Build wraps each key group in a Count-1 aggregate
 * through Compute and folds these onto the empty Seed through Add and Combine, which add the
 * Counts and chain the views. GroupWhileAggregating receives a predicate that holds while the
 * running aggregate's Count stays within a constraint built from size.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Briretec.Mos.Core.Runtime
{
    public class MonCommonAggregatedGroup<TKey, TItem> : MonCommonAggregatedGroupBase
    {
        /// <summary>
        /// Empty starting point for folding: Count 0 and an empty view, so adding the first key
        /// group gives a Count of 1.
        /// </summary>
        public static readonly MonCommonAggregatedGroup<TKey, TItem> Seed = new MonCommonAggregatedGroup<TKey, TItem>(0);

        private readonly IEnumerable<(TKey Key, IEnumerable<TItem> Items)> _view;

        private MonCommonAggregatedGroup(int count) : base(count)
        {
            _view = Array.Empty<(TKey Key, IEnumerable<TItem> Items)>();
        }

        private MonCommonAggregatedGroup(int count, IEnumerable<(TKey Key, IEnumerable<TItem> Items)> groups) : base(count)
        {
            _view = groups ?? throw new ArgumentNullException(nameof(groups));
        }

        public MonCommonAggregatedGroup(int count, TKey key, IEnumerable<TItem> items)
            : base(count)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));

            _view = new[] { (key, items) };
        }

        protected override void EqualsImpl(MonImmutableFalse edge, MonCommonAggregatedGroupBase other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True once the aggregate holds more key groups than the constraint's Count.
        /// </summary>
        protected static bool IsExceed(MonCommonAggregatedGroupBase value, MonCommonAggregatedGroupBase constraint)
        {
            return value.Count > constraint.Count;
        }

        public static IEnumerable<(MonCommonAggregatedGroup<TKey, TItem>, IEnumerable<(TKey Key, IEnumerable<TItem> Items)>)> Build(
            int size,
            Func<TItem, TKey> getAggregationKey,
            IEnumerable<TItem> items,
            CancellationToken cancellationToken)
        {
            if (getAggregationKey == null) throw new ArgumentNullException(nameof(getAggregationKey));

            var constraint = new MonCommonAggregatedGroupConstraint(size);

            // ToArray runs the key selector over every item once, before any batching starts; a
            // null items sequence throws from GroupBy.
            var groups = items
                .GroupBy(x => getAggregationKey(x))
                .Select(x => (x.Key, (IEnumerable<TItem>)x))
                .ToArray();

            // For items with keys A, A, B and C there are three key groups, and folding them onto
            // Seed gives Counts 1, 2 and 3, each checked against the constraint.
            return groups.GroupWhileAggregating(Seed, (actual, group) => Add(actual, Compute(group.Key, group.Item2)), (aggregate, item) => !IsExceed(aggregate, constraint), cancellationToken);
        }

        protected static MonCommonAggregatedGroupBase Compute(TKey key, IEnumerable<TItem> items)
        {
            return new MonCommonAggregatedGroup<TKey, TItem>(1, key, items);
        }

        protected static MonCommonAggregatedGroup<TKey, TItem> Add(MonCommonAggregatedGroupBase a, MonCommonAggregatedGroupBase b)
        {
            var fa = (MonCommonAggregatedGroup<TKey, TItem>)a;
            var fb = (MonCommonAggregatedGroup<TKey, TItem>)b;

            return Combine(fa, fb);
        }

        public static MonCommonAggregatedGroup<TKey, TItem> Combine(MonCommonAggregatedGroup<TKey, TItem> first, MonCommonAggregatedGroup<TKey, TItem> second)
        {
            // Concat is deferred, so the combined view chains both sources without copying, and
            // the two Counts are added: 2 + 1 gives 3.
            var view = first._view.Concat(second._view);
            return new MonCommonAggregatedGroup<TKey, TItem>(first.Count + second.Count, view);
        }

        public IEnumerable<(TKey Key, IEnumerable<TItem> Items)> View
        {
            get { return _view; }
        }
    }
}
