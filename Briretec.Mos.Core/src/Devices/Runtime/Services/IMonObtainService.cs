/*
 * Typed obtain service that looks up address info by base address and update rate; contravariant
 * in the address type.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonObtainService<in TBaseAddress> : IMonObtainServiceBase
        where TBaseAddress : IMonDataAddressPrototype
    {
        bool TryGetAddressInfo(TBaseAddress address, uint updateRate, out MonObtainerAddressInfo info);
    }
}
