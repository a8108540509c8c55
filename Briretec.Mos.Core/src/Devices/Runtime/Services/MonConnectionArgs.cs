using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Event arguments for events devoted to connection.
    /// </summary>
    public class MonConnectionArgs : EventArgs
    {
        public MonConnectionArgs(IMonDevicePrototype channel)
        {
            // Null is rejected here so handlers can always use Channel.
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        public IMonDevicePrototype Channel { get; }
    }
}
