/*
 * Base for aggregated polling groups whose running value is a MonAggregatedCount.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// Adds no members and only fixes the aggregated value type.
    /// </summary>
    public abstract class MonAggregatedCountGroup<TDriver, TDevice, TBaseAddress, TAddressKey> :
        MonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, MonAggregatedCount>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        protected MonAggregatedCountGroup(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }
    }
}
