/*
 * S7 connection types PG 1, OP 2 and PC 3, numbered from 1, each with a display name equal to its
 * member name.
 */
using Briretec.Mos.Core.TypeConverters;

using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.S7
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonS7ConnectionType : long
    {
        [MonDisplayName(Name = "PG")]
        PG = 1,

        [MonDisplayName(Name = "OP")]
        OP = 2,

        [MonDisplayName(Name = "PC")]
        PC = 3
    }
}
