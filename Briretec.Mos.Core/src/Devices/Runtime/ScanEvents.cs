/*
 * Event argument types for the main loop: starting carries the stage to run next, stopping carries
 * whether cancellation comes with a disconnect, and a cycle action carries the device prototype
 * involved.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonLoopStartEventArgs : EventArgs
    {
        #region Constructors

        public MonLoopStartEventArgs(MonMainLoopStage nextStage)
        {
            NextStage = nextStage;
        }

        #endregion

        #region Properties

        public MonMainLoopStage NextStage { get; }

        #endregion
    }

    public class MonLoopStopEventArgs : EventArgs
    {
        #region Constructors

        public MonLoopStopEventArgs(bool cancelWithDisconnect)
        {
            CancelWithDisconnect = cancelWithDisconnect;
        }

        #endregion

        #region Properties

        public bool CancelWithDisconnect { get; }
 
        #endregion
    }

    public class MonCycleActionEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Stores the prototype as given, without a null check.
        /// </summary>
        public MonCycleActionEventArgs(IMonDevicePrototype prototype)
        {
            Prototype = prototype;
        }

        #endregion

        #region Properties

        public IMonDevicePrototype Prototype { get; }

        #endregion
    }
}
