/*
 * Fixes every aggregation hook of the aggregated obtainer to MonNoneAggregation. The constraint,
 * the per-key value and the seed are always its single Instance, and the exceed check, Add and
 * Subtract defer to its static methods. All these hooks are sealed, so derived obtainers cannot
 * replace them.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// базовый класс для не аггрегируемых obtainerов
    /// </summary>
    public abstract class MonNoneAggregatedObtainer<TDriver, TDevice, TBaseAddress, TAddressKey, TGroup> : MonAggregatedObtainer<TDriver, TDevice, TBaseAddress, TAddressKey, TGroup, MonNoneAggregation>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TGroup : MonNoneAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey>
    {
        /// <summary>
        /// конструктор
        /// </summary>
        protected MonNoneAggregatedObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, MonNoneAggregation.Instance, owner)
        {
        }


        protected sealed override bool IsExceed(MonNoneAggregation value, MonNoneAggregation constraint)
        {
            return MonNoneAggregation.IsExceed(value, constraint);
        }


        /// <summary>
        /// The device is ignored, so every device gets the same constraint.
        /// </summary>
        protected sealed override MonNoneAggregation GetAggregationConstraint(TDevice device)
        {
            return MonNoneAggregation.Instance;
        }

        /// <summary>
        /// The key is ignored, so every address contributes the same instance.
        /// </summary>
        protected sealed override MonNoneAggregation Compute(TAddressKey key)
        {
            return MonNoneAggregation.Instance;
        }

        protected sealed override MonNoneAggregation Seed => MonNoneAggregation.Instance;

        protected sealed override MonNoneAggregation Add(MonNoneAggregation a, MonNoneAggregation b)
        {
            return MonNoneAggregation.Add(a, b);
        }

        protected sealed override MonNoneAggregation Subtract(MonNoneAggregation a, MonNoneAggregation b)
        {
            return MonNoneAggregation.Subtract(a, b);
        }

    }
}
