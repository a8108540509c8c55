/*
 * Cycle service exposing its cycle prototype and a changed flag; covariant in the device type.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonCycleService <out TDevice> : IMonCycleServiceBase
        where TDevice : IMonDevicePrototype
    {
        bool IsPrototypeChanged { get; }

        TDevice CyclePrototype { get; }
    }
}
