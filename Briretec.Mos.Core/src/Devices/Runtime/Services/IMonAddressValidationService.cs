/*
 * Device service that validates an address and returns the error through out; contravariant, so a
 * base-address validator serves derived addresses.
 */
using System;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonAddressValidationService <in TAddress> : IMonDeviceServiceBase
        where TAddress : IMonDataAddressPrototype
    {
        bool IsValid(TAddress address, out Exception error);
    }
}
