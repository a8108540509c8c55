using System;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    [Flags]
    public enum MonObtainCapabilities
    {
        None,

        /// <summary>
        /// Poll and Unsolicited are single bits. Full is -1, so every bit is set and it matches any
        /// flag.
        /// </summary>
        Poll = 1 << 0,

        Unsolicited = 1 << 1,

        Full = -1
    }
}
