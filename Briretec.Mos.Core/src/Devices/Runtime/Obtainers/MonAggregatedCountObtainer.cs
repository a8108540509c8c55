/*
 * Supplies counting arithmetic to the aggregated obtainer base: every address key is worth one,
 * values combine by adding or subtracting their counts from a zero seed, and a total is over the
 * limit only when it is strictly greater than the device's items-per-request capacity. Devices
 * without that capacity are rejected when the constraint is requested.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public abstract class MonAggregatedCountObtainer<TDriver, TDevice, TBaseAddress, TAddressKey, TGroup>
        : MonAggregatedObtainer<TDriver, TDevice, TBaseAddress, TAddressKey, TGroup, MonAggregatedCount>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TGroup : IMonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, MonAggregatedCount>
    {
        protected MonAggregatedCountObtainer(uint updateRate, MonAggregatedCount constraint, IMonRuntimeBlockDevice owner)
            : base(updateRate, constraint, owner)
        {
        }

        protected override MonAggregatedCount Seed => new MonAggregatedCount(0);

        protected override MonAggregatedCount Compute(TAddressKey key)
        {
            return new MonAggregatedCount(1);
        }

        protected override MonAggregatedCount Add(MonAggregatedCount a, MonAggregatedCount b)
        {
            return new MonAggregatedCount(a.Count + b.Count);
        }

        protected override MonAggregatedCount Subtract(MonAggregatedCount a, MonAggregatedCount b)
        {
            return new MonAggregatedCount(a.Count - b.Count);
        }

        /// <summary>
        /// The comparison is strict: with ItemsPerRequest 10, a count of 10 still fits and 11
        /// exceeds.
        /// </summary>
        protected override bool IsExceed(MonAggregatedCount value, MonAggregatedCount constraint)
        {
            return value.Count > constraint.Count;
        }
        
        protected override MonAggregatedCount GetAggregationConstraint(TDevice device)
        {
            if (device is IMonCommonCapacityDevice capacityDevice)
            {
                return new MonAggregatedCount(capacityDevice.ItemsPerRequest);
            }

            // A device that does not implement IMonCommonCapacityDevice gives no count limit to
            // derive, so the call fails instead of picking a default.
            throw new ArgumentException("The aggregated constraint can't be determined", nameof(device));
        }
    }
}
