/*
 * Splits a device's attached addresses into aggregated polling groups, so that each group stays
 * within a limit that the device can change at run time. Addresses are bucketed by an address key
 * and the buckets are sorted with KeyComparer. A running total is then built, starting from Seed
 * and adding Compute of each bucket key, and GroupWhileAggregating decides where one group ends
 * and the next begins. The numeric position of each resulting group becomes its int group key.
 * Each group receives an options object that carries the limit and the arithmetic callbacks, so it
 * can redo the same aggregation itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MoreLinq.Extensions;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public abstract class MonAggregatedObtainer<TDriver, TDevice, TBaseAddress, TAddressKey, TGroup, TAggregatedValue> :
        MonDeviceObtainer<TDriver, TDevice, TBaseAddress, IMonRuntimeDeviceBase, int, TGroup,
            MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue>>

        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TGroup : IMonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, TAggregatedValue>
        where TAggregatedValue : IEquatable<TAggregatedValue>
    {
        /// <summary>
        /// Read from the device on every inspection, and compared with Constraint to decide whether
        /// the groups must be rebuilt.
        /// </summary>
        protected abstract TAggregatedValue GetAggregationConstraint(TDevice device);

        /// <summary>
        /// Gives the cost of one distinct address key. It is called once per key bucket, not once
        /// per address, so two addresses that share a key are counted once.
        /// </summary>
        protected abstract TAggregatedValue Compute(TAddressKey key);

        protected abstract TAggregatedValue Add(TAggregatedValue a, TAggregatedValue b);

        protected abstract TAggregatedValue Subtract(TAggregatedValue a, TAggregatedValue b);

        /// <summary>
        /// Used as the split test: a running total is acceptable while this returns false against
        /// Constraint.
        /// </summary>
        protected abstract bool IsExceed(TAggregatedValue value, TAggregatedValue constraint);

        protected abstract TAddressKey GetAddressKey(TBaseAddress prototype);
        
        protected abstract IComparer<TAddressKey> KeyComparer { get; }

        /// <summary>
        /// Starting value of every running total, both here and in the options passed to each
        /// group.
        /// </summary>
        protected abstract TAggregatedValue Seed { get; }
        
        protected MonAggregatedObtainer(uint updateRate, TAggregatedValue constraint, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
            // For a value-type TAggregatedValue this comparison is always false, so only a null
            // reference type is rejected.
            if (constraint == null)
            {
                throw new ArgumentNullException(nameof(constraint));
            }
            Constraint = constraint;
        }

        public TAggregatedValue Constraint { get; private set; }

        protected override void InspectCore(TDevice device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
        {
            var newConstraint = GetAggregationConstraint(device);
            // Uses object.Equals, which compares through the IEquatable implementation. Only an
            // actual change of the limit turns on the rebuild signal, so an unchanged device does
            // not cause a regrouping.
            if (!Equals(Constraint, newConstraint))
            {
                Constraint = newConstraint;
                buildSignal.TurnOn();
            }
        }
        protected override IEnumerable<TGroup> GeneratePollingGroups(CancellationToken cancellationToken)
        {
            // Example: sorted keys k1, k2 and k3 each compute to 1, and the Seed is 0. The running
            // totals are then 1, 2 and 3. The predicate checks each total against the current
            // Constraint, and GroupWhileAggregating uses that check to place the group boundaries.
            // ToArray fixes the sorted buckets before they are aggregated.
            var aggregated = Addresses
                .GroupBy(s => GetAddressKey(s.Item1))   
                .OrderBy(g => g.Key,KeyComparer)
                .ToArray()   
                .GroupWhileAggregating(Seed,
                    (actual, grouping) => Add(actual, Compute(grouping.Key)),
                    (aggregate, item) => !IsExceed(aggregate, Constraint),
                    cancellationToken);

            List<TGroup> result = new List<TGroup>();

            // Index pairs each aggregated chunk with its zero-based position, and that position is
            // used as the group key.
            foreach (var pair in MoreLinq.MoreEnumerable.Index(aggregated))
            {
                var groupKey = pair.Key;
                // Flattens the chunk's key buckets back into single addresses, giving each one a
                // fresh MonPollingAddressInfo that is built from the tags of the obtainer entry.
                var options = new MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue>(pair.Value.Item2.SelectMany(x=>x).Select(x=>(x.Item1, new MonPollingAddressInfo(x.Item2.Tags, x.Item2))).ToArray(),
                    Seed, Constraint, GetAddressKey, Comparer, KeyComparer,groupKey, Compute,Add,Subtract, IsExceed);

                var group = CreateGroup( options);
                result.Add(group);
            }

            return result;
        }

        /// <summary>
        /// Group keys here are plain positions, so the default int ordering is sealed in.
        /// </summary>
        protected sealed override IComparer<int> GroupComparer => System.Collections.Generic.Comparer<int>.Default;
    }
}
