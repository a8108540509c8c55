/*
 * Carries the new communication state to CommunicationStateChanged subscribers: true when
 * established, false when lost.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonCommunicationStateChangedEventArgs : EventArgs
    {
        #region Ctors

        public MonCommunicationStateChangedEventArgs(bool state)
        {
            State = state;
        }

        #endregion

        public bool State { get; }
    }
}
