/*
 * Carries one value set that was just pushed into its tags, together with the queued task that
 * update produced, so handlers can order their own work after it.
 */
using System;
using Briretec.Mos.Core.Runtime.TaskDispatcher;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public class MonValueSetUpdatedEventArgs : EventArgs
    {
        public MonValueSetUpdatedEventArgs(MonAddressValueSet valueSet, IMonQueuedTaskBase waitBeforeRun)
        {
            ValueSet = valueSet;
            WaitBeforeRun = waitBeforeRun;
        }

        public MonAddressValueSet ValueSet { get; }

        public IMonQueuedTaskBase WaitBeforeRun { get; }
    }
}
