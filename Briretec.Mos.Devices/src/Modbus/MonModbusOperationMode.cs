/*
 * Modbus roles with explicit values: Master 0 and Slave 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.Modbus
{
    public enum MonModbusOperationMode : long
    {
        Master = 0,

        Slave = 1
    }
}
