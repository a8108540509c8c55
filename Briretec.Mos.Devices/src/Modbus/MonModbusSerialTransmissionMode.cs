/*
 * Serial framing modes Ascii 0 and Rtu 1, with the upper-case display names ASCII and RTU attached
 * for the description type converter.
 */
#region

using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.TypeConverters;

#endregion

namespace Briretec.Mos.Devices.Modbus
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonModbusSerialTransmissionMode : long
    {
        [MonDisplayName(Name = "ASCII")] Ascii,
        [MonDisplayName(Name = "RTU")] Rtu
    }
}
