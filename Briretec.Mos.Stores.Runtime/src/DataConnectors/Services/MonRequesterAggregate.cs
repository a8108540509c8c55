/*
 * Describes aggregates that bundle columnar address groups with a running item count, so that
 * requester reads can be merged. Each MonRequesterAggregate holds key-set groups of addresses and
 * their sources. Combine chains two aggregates into a new one without changing either. Seed is the
 * empty start value for folding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRequesterAggregateConstraint : MonRequesterAggregateBase
    {
        public MonRequesterAggregateConstraint(int count) : base(count)
        {
        }

        protected override void EqualsImpl(MonImmutableFalse edge, MonRequesterAggregateBase other)
        {
        }
    }
    
    public class MonRequesterAggregate : MonRequesterAggregateBase
    {
        /// <summary>
        /// Holds a zero count and no groups; combining it with A (count 3) gives count 3 and A's
        /// groups alone.
        /// </summary>
        public static readonly MonRequesterAggregate Seed = new(0);
        
        private readonly IEnumerable<(MonColumnSet keySet, 
            IEnumerable<(IMonColumnarAddressPrototype address, object source)> addressDescriptors)> _groups;

        private MonRequesterAggregate(int count) : base(count)
        {
            _groups =
                Array.Empty<(MonColumnSet keySet, 
                    IEnumerable<(IMonColumnarAddressPrototype address, object source)> addressDescriptors)>();
        }
        
        /// <summary>
        /// Accepts an already-combined group sequence; a null sequence is rejected.
        /// </summary>
        private MonRequesterAggregate(
            int count,
            IEnumerable<(MonColumnSet keySet, 
                IEnumerable<(IMonColumnarAddressPrototype address, object source)> addressDescriptors)> groups)
            : base(count)
        {
            _groups = groups ?? throw new ArgumentNullException(nameof(groups));
        }

        /// <summary>
        /// Wraps one key set and its addresses as a single group.
        /// </summary>
        public MonRequesterAggregate(
            int count, MonColumnSet keySet,
            IEnumerable<(IMonColumnarAddressPrototype address, object source)> addresses) : base(count)
        {
            if (addresses is null)
                throw new ArgumentNullException(nameof(addresses));
            _groups =
                new[] {(keySet, addresses)};
        }

        protected override void EqualsImpl(MonImmutableFalse edge, MonRequesterAggregateBase other)
        {
            // Equality comparison is not supported for this aggregate type.
            throw new NotSupportedException();
        }
        
        public static MonRequesterAggregate Combine(MonRequesterAggregate first, MonRequesterAggregate second)
        {
            // Concat is deferred, so the groups are not copied; every enumeration of Groups walks
            // the chained sources. Folding Seed, A (count 3) and B (count 2) gives count 5 and two
            // groups.
            var groups = Enumerable.Concat(first._groups, second._groups);
            return new MonRequesterAggregate(first.Count + second.Count, groups);
        }

        public IEnumerable<(MonColumnSet keySet, 
            IEnumerable<(IMonColumnarAddressPrototype address, object source)> addressDescriptors)> Groups =>
            _groups;
    }
}
