/*
 * Polling group keyed by int that holds a Constraint of the aggregated value type; its options
 * carry the address key and aggregated value types.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public interface IMonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, TAggregatedValue> :
        IMonPollingGroup<TDriver, TDevice, TBaseAddress, MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue>, int>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        TAggregatedValue Constraint { get; }
    }
}
