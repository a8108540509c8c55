/*
 * Carries the runtime value status that caused a restore; it is set once in the constructor and is
 * read-only afterwards.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonRestoreEventArgs : EventArgs
    {
        #region Ctors

        public MonRestoreEventArgs(MonRuntimeValueStatus causeOfRestore)
        {
            CauseOfRestore = causeOfRestore;
        }

        #endregion

        public MonRuntimeValueStatus CauseOfRestore { get; }
    }
}
