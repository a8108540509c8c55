/*
 * S7 memory areas I 1, Q 2, M 3 and DB 4, numbered from 1 so that 0 matches no member; the display
 * names equal the member names.
 */
using Briretec.Mos.Core.TypeConverters;

using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.S7
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonS7MemoryType : long
    {
        [MonDisplayName(Name = "I")]
        I = 1,

        [MonDisplayName(Name = "Q")]
        Q = 2,

        [MonDisplayName(Name = "M")]
        M = 3,

        [MonDisplayName(Name = "DB")]
        DB = 4
    }
}
