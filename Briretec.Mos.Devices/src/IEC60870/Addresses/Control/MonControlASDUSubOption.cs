/*
 * Pulse qualifier choices, implicitly numbered None 0, ShortPulse 1, LongPulse 2 and Persistent 3.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public enum MonControlASDUSubOption : long
    {
        None,

        ShortPulse,

        LongPulse,

        Persistent
    }
}
