using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime;

/// <summary>
/// Abstract base that narrows MonRuntimeDeviceBase to byte-block addressing: base addresses must be
/// byte-block prototypes, the interrogator must obtain that type, and drivers work on
/// MonScanBufferItem.
/// </summary>
public abstract class MonRuntimeByteBlockDevice<TOrigin, TPrototype,
        TBaseAddress, TBaseInterrogator, TDriver>
    : MonRuntimeDeviceBase<TOrigin, TPrototype, TBaseAddress, TBaseInterrogator, TDriver>
    where TOrigin : IMonDeviceBase
    where TPrototype : IMonDevicePrototype
    where TBaseAddress : IMonByteBlockDataAddressPrototype
    where TBaseInterrogator : IMonAddressObtainer<TBaseAddress>
    where TDriver : IMonDriverBundle<MonScanBufferItem>
{
    /// <summary>
    /// Passes the creator straight to the base constructor and adds no checks or state.
    /// </summary>
    protected MonRuntimeByteBlockDevice(TOrigin creator) : base(creator)
    {
    }
}
