/*
 * Obtainer that lists each base address paired with its obtainer address info as named tuple
 * elements.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public interface IMonAddressObtainer<TBaseAddress> : IMonBaseObtainer
        where TBaseAddress : IMonDataAddressPrototype
    {
        IEnumerable<(TBaseAddress Address, MonObtainerAddressInfo Info)> Addresses { get; }
    }
}
