/*
 * Polling group over a span of byte-block addresses, keyed by MonSpanGroupKey, with unsigned
 * Start, End and Length and an IsArray flag.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public interface IMonSpanGroup<TDriver, TDevice, TBaseAddress> :
        IMonPollingGroup<TDriver, TDevice, TBaseAddress, MonSpanGroupOptions<TBaseAddress>, MonSpanGroupKey>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
    {
        uint Start { get; }

        uint End { get; }

        uint Length { get; }

        bool IsArray { get; }
    }
}
