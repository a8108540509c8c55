/*
 * Monitor ASDU kinds, numbered implicitly from M_SP as 0 to M_IT as 7 and stored as long.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public enum MonMonitorASDUType : long
    {
        M_SP,

        M_DP,

        M_ST,

        M_BO,

        M_ME_NV,

        M_ME_SV,

        M_ME_FV,

        M_IT
    }
}
