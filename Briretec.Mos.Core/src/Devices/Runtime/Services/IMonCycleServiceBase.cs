/*
 * Cycle contract: begin with a primary channel device, end with an int result, or cancel with a
 * cause; PrototypeUpdated signals prototype updates.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonCycleServiceBase
    {
        event EventHandler<MonCycleActionEventArgs> PrototypeUpdated;

        void BeginCycle(IMonRuntimePrimaryDevice channel);

        int EndCycle();

        void CycleCanceled(MonCauseOfCancellation causeOfCancellation);

        bool Initialized { get; }
    }
}
