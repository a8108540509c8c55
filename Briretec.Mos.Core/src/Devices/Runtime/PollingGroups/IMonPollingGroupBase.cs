/*
 * Untyped, disposable base of polling groups whose GetAddresses yields addresses as the base
 * prototype type, needing no generic arguments.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public interface IMonPollingGroupBase : IDisposable
    {
        void Restore(MonRuntimeValueStatus causeOfRestore);

        IEnumerable<(IMonDataAddressPrototype Address, MonPollingAddressInfo Info)> GetAddresses();

        bool IsEmpty { get; }

        bool HasError { get; }
    }
}
