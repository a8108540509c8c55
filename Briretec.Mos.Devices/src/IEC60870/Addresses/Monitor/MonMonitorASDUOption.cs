/*
 * Monitor ASDU option kinds, numbered implicitly from COT as 0 up to Value as 5.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public enum MonMonitorASDUOption : long
    {
        COT,

        Quality,
        
        SQ,

        Timestamp,

        Transient,

        Value
    }
}
