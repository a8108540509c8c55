using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// Options of an aggregated polling group: besides the addresses, the rules by which the
    /// aggregate of the group (for example the number of distinct keys) is computed and limited.
    /// </summary>
    public class MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue> : MonPollingGroupOptions<TBaseAddress>
    {
        public MonAggregatedGroupOptions(
            IEnumerable<(TBaseAddress Address, MonPollingAddressInfo Info)> items,
            TAggregatedValue seed,
            TAggregatedValue constraint,
            Func<TBaseAddress, TAddressKey> translateAddressToKey,
            IComparer<TBaseAddress> addressComparer,
            IComparer<TAddressKey> keyComparer,
            int groupKey,
            Func<TAddressKey, TAggregatedValue> compute,
            Func<TAggregatedValue, TAggregatedValue, TAggregatedValue> add,
            Func<TAggregatedValue, TAggregatedValue, TAggregatedValue> subtract,
            Func<TAggregatedValue, TAggregatedValue, bool> isExceed)
            : base(items, addressComparer)
        {
            Seed = seed;
            Constraint = constraint;
            TranslateAddressToKey = translateAddressToKey ?? throw new ArgumentNullException(nameof(translateAddressToKey));
            KeyComparer = keyComparer ?? Comparer<TAddressKey>.Default;
            GroupKey = groupKey;
            Compute = compute ?? throw new ArgumentNullException(nameof(compute));
            Add = add ?? throw new ArgumentNullException(nameof(add));
            Subtract = subtract ?? throw new ArgumentNullException(nameof(subtract));
            IsExceed = isExceed ?? throw new ArgumentNullException(nameof(isExceed));
        }

        /// <summary>
        /// Aggregate of an empty group.
        /// </summary>
        public TAggregatedValue Seed { get; }

        /// <summary>
        /// The aggregate a group may not exceed.
        /// </summary>
        public TAggregatedValue Constraint { get; }

        public Func<TBaseAddress, TAddressKey> TranslateAddressToKey { get; }

        public IComparer<TAddressKey> KeyComparer { get; }

        /// <summary>
        /// Key of the group among the groups of its obtainer.
        /// </summary>
        public int GroupKey { get; }

        /// <summary>
        /// What one address key adds to the aggregate.
        /// </summary>
        public Func<TAddressKey, TAggregatedValue> Compute { get; }

        public Func<TAggregatedValue, TAggregatedValue, TAggregatedValue> Add { get; }

        public Func<TAggregatedValue, TAggregatedValue, TAggregatedValue> Subtract { get; }

        /// <summary>
        /// True when the first value is beyond the constraint given second.
        /// </summary>
        public Func<TAggregatedValue, TAggregatedValue, bool> IsExceed { get; }
    }
}
