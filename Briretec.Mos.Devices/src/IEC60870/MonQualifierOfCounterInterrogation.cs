/*
 * Counter interrogation qualifiers stored as whole byte values; all four share the low bits 0x05
 * and differ only in the top two bits.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonQualifierOfCounterInterrogation : byte
    {
        GeneralGroup                  = 0x05,
        GeneralGroupWithReset         = 0xC5,
        GeneralGroupWithFreeze        = 0x45,
        GeneralGroupWithFreezeAndReset= 0x85
    }
}
