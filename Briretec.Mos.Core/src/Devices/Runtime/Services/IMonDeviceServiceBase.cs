/*
 * Base of device services: an owner device, a priority, instance initialization, and a Restore
 * taking a cause status, with a Restored event.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonDeviceServiceBase
    {
        event EventHandler<MonRestoreEventArgs> Restored;

        void InitializeInstance();

        void Restore(MonRuntimeValueStatus causeOfRestore);

        int Priority { get; }
        
        IMonRuntimeDeviceBase Owner { get; }
    }
}
