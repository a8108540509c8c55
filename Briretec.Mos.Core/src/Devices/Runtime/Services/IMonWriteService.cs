using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// A write service typed by the base address it writes. The address type is covariant, so a
    /// service is found by its own base address as well as by any more general address type.
    /// </summary>
    public interface IMonWriteService<out TBaseAddress> : IMonWriteServiceBase
        where TBaseAddress : IMonDataAddressPrototype
    {
    }
}
