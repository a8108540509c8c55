/*
 * Groups that use MonNoneAggregation as their aggregated value, together with the matching options
 * type.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// Passes every argument straight to the aggregated options base, and only fixes the value
    /// type.
    /// </summary>
    public class MonNoneAggregatedOptions<TBaseAddress, TAddressKey> : MonAggregatedGroupOptions<TBaseAddress, TAddressKey, MonNoneAggregation>
    {
        public MonNoneAggregatedOptions(IEnumerable<(TBaseAddress Address, MonPollingAddressInfo Info)> items, MonNoneAggregation seed, MonNoneAggregation constraint, Func<TBaseAddress, TAddressKey> translateAddressToKey, IComparer<TBaseAddress> addressComparer, IComparer<TAddressKey> keyComparer, int groupKey, Func<TAddressKey, MonNoneAggregation> compute, Func<MonNoneAggregation, MonNoneAggregation, MonNoneAggregation> add, Func<MonNoneAggregation, MonNoneAggregation, MonNoneAggregation> subtract, Func<MonNoneAggregation, MonNoneAggregation, bool> isExceed) : base(items, seed, constraint, translateAddressToKey, addressComparer, keyComparer, groupKey, compute, add, subtract, isExceed)
        {
        }

    }
    /// <summary>
    /// Adds nothing to MonAggregatedGroup beyond fixing the value type to MonNoneAggregation.
    /// </summary>
    public abstract class MonNoneAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey> :
        MonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, MonNoneAggregation>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        protected MonNoneAggregatedGroup(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }
    }
}
