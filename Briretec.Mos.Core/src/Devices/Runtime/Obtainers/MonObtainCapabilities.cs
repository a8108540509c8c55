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

        Full = -1,

        // The names the device runtimes (Briretec.Mos.Devices.Runtime) use: a polled master (Active, Read, Writable),
        // points that take values only from what is sent to them (OnlyAdded), values pushed by
        // the device (Write), both (All).
        Active = Poll,

        Read = Poll,

        Writable = Poll,

        OnlyAdded = None,

        Write = Unsolicited,

        All = Full,

        // The names Briretec.Mos.Stores.Runtime (stores runtime) uses: values read by polling groups only.
        GroupReadingOnly = Poll,

        BulkReadSupport = Poll
    }
}
