using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Base implementation of the write service supported counted aggregation.
    /// </summary>
    public abstract class MonAggregatedCountWriteService<TDriver, TDevice, TGroupKey, TPriorKey, TBaseAddress, TAddressKey>
        : MonAggregatedWriteService<TDriver, TDevice, TGroupKey, TPriorKey, TBaseAddress, TAddressKey,
            MonAggregatedCount>
        where TDriver : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Limits write blocks by how many addresses they hold.
        /// </summary>
        protected MonAggregatedCountWriteService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Returns the seed which is used with <see cref="MonAggregatedCount.Count"/> in <c>0</c>.
        /// </summary>
        protected override MonAggregatedCount Seed => new MonAggregatedCount(0);

        /// <summary>
        /// Returns an object which is necessary for calculation of addresses count  which should be written altogether.
        /// </summary>
        /// <param name="key">Data block key.</param>
        /// <param name="addresses">Addresses of type <typeparamref name="TBaseAddress"/>
        /// and <see cref="object"/> values associated with them.</param>
        protected override MonAggregatedCount Compute(TAddressKey key, IEnumerable<(TBaseAddress, object)> addresses)
        {
            // Each address key counts as one item whatever its values, so a block's total is its
            // number of keys.
            return new MonAggregatedCount(1);
        }

        /// <summary>
        /// Returns an object which is representing sum of <paramref name="a"/> and <paramref name="b"/>
        /// according to available addresses count.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        protected override MonAggregatedCount Add(MonAggregatedCount a, MonAggregatedCount b)
        {
            return new MonAggregatedCount(a.Count + b.Count);
        }

        /// <summary>
        /// Returns an object which is representing difference of <paramref name="a"/> and <paramref name="b"/>
        /// according to available addresses count.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        protected override MonAggregatedCount Subtract(MonAggregatedCount a, MonAggregatedCount b)
        {
            return new MonAggregatedCount(a.Count - b.Count);
        }

        /// <summary>
        /// Return <c>true</c> if <paramref name="value"/> is exceeding the <paramref name="constraint"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="constraint">Constraint.</param>
        protected override bool IsExceed(MonAggregatedCount value, MonAggregatedCount constraint)
        {
            // Strictly greater: a block holding exactly ItemsPerRequest items is still allowed.
            return value.Count > constraint.Count;
        }

        /// <summary>
        /// Returns an object which represents the constraint for aggregation. The exception will be thrown, if it
        /// cannot be determined.
        /// </summary>
        /// <param name="device">Device configuration containing the constraint.</param>
        protected override MonAggregatedCount GetConstraint(TDevice device)
        {
            // Only devices that expose ItemsPerRequest can use count aggregation; any other device
            // type throws.
            if (device is IMonCommonCapacityDevice commonDevice)
            {
                return new MonAggregatedCount(commonDevice.ItemsPerRequest);
            }

            throw new ArgumentException("The aggregated constraint can't be determined", nameof(device));
        }
    }
}
