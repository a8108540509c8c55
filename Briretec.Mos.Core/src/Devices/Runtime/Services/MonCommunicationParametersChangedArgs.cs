using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Event arguments for events devoted to communication parameters.
    /// </summary>
    public class MonCommunicationParametersChangedArgs : EventArgs
    {
        public MonCommunicationParametersChangedArgs(IMonDevicePrototype channel)
        {
            // Null is rejected here so handlers can always use Channel.
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        public IMonDevicePrototype Channel { get; }
    }
}
