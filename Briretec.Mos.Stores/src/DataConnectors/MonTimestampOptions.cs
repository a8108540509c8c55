/*
 * Timestamp format flags, each a distinct power of two, so UnixSeconds | Rfc3339 is 24.
 */
using System;

namespace Briretec.Mos.Stores.DataConnectors
{
    [Flags]
    public enum MonTimestampOptions : long
    {
        None = 0,
        Timestamp = 1,
        OleAutomation = 2,
        UnixMilliseconds = 4,
        UnixSeconds = 8,
        Rfc3339 = 16
    }
}
