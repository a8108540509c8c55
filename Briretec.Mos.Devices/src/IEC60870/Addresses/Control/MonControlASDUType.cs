/*
 * Control ASDU kinds, implicitly numbered from C_SC as 0 to C_BO as 6, so reordering members
 * renumbers them.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public enum MonControlASDUType : long
    {
        C_SC,

        C_DC,

        C_RC,

        C_SE_NV,

        C_SE_SV,

        C_SE_FV,

        C_BO
    }
}
