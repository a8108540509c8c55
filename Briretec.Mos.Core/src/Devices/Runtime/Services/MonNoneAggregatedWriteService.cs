using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Base implementation of the write service supported none aggregation.
    /// </summary>
    public abstract class MonNoneAggregatedWriteService<TDriver, TDevice, TGroupKey, TPriorKey, TBaseAddress, TAddressKey>
        : MonAggregatedWriteService<TDriver, TDevice, TGroupKey, TPriorKey, TBaseAddress, TAddressKey,
            MonNoneAggregation>
        where TDriver : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Aggregation with no limit; every value and constraint is the single shared Instance.
        /// </summary>
        protected MonNoneAggregatedWriteService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Returns the seed of the none aggregation.
        /// </summary>
        protected override MonNoneAggregation Seed => MonNoneAggregation.Instance;

        /// <summary>
        /// Returns an object which is necessary for calculation of addresses count  which should be written altogether.
        /// </summary>
        /// <param name="key">Data block key.</param>
        /// <param name="addresses">Addresses of type <typeparamref name="TBaseAddress"/>
        /// and <see cref="object"/> values associated with them.</param>
        protected override MonNoneAggregation Compute(TAddressKey key, IEnumerable<(TBaseAddress, object)> addresses)
        {
            // No per-address measure is kept, so all addresses look the same to the aggregator.
            return MonNoneAggregation.Instance;
        }

        /// <summary>
        /// Returns an object which is representing sum of <paramref name="a"/> and <paramref name="b"/>
        /// according to available addresses count.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        protected override MonNoneAggregation Add(MonNoneAggregation a, MonNoneAggregation b)
        {
            // Combining is left to MonNoneAggregation so this class adds no rules of its own.
            return MonNoneAggregation.Add(a, b);
        }

        /// <summary>
        /// Returns an object which is representing difference of <paramref name="a"/> and <paramref name="b"/>
        /// according to available addresses count.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        protected override MonNoneAggregation Subtract(MonNoneAggregation a, MonNoneAggregation b)
        {
            return MonNoneAggregation.Subtract(a, b);
        }

        /// <summary>
        /// Return <c>true</c> if <paramref name="value"/> is exceeding the <paramref name="constraint"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="constraint">Constraint.</param>
        protected override bool IsExceed(MonNoneAggregation value, MonNoneAggregation constraint)
        {
            // Whether a block is ever split is left to MonNoneAggregation.IsExceed.
            return MonNoneAggregation.IsExceed(value, constraint);
        }

        /// <summary>
        /// Returns an object which represents the constraint for aggregation. The exception will be thrown, if it
        /// cannot be determined.
        /// </summary>
        /// <param name="device">Device configuration containing the constraint.</param>
        protected override MonNoneAggregation GetConstraint(TDevice device)
        {
            // Needs nothing from the device, so any device type works here.
            return MonNoneAggregation.Instance;
        }
    }
}
