/*
 * PDU size choices whose values 1 to 3 are indexes, not byte counts; the display names carry the
 * sizes 240, 480 and 960.
 */
using Briretec.Mos.Core.TypeConverters;

using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.S7
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonS7PduSizes : long
    {
        [MonDisplayName(Name = "240")]
        Pdu240 = 1,

        [MonDisplayName(Name = "480")]
        Pdu480 = 2,

        [MonDisplayName(Name = "960")]
        Pdu960 = 3
    }
}
