// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Extensions
{
    public static class ModbusFrameExtensions
    {
        /// <summary>
        /// True when the last two bytes of an RTU frame are the CRC of the bytes before them.
        /// </summary>
        public static bool DoesCrcMatch(this byte[] frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));
            if (frame.Length < 3)
                return false;

            var crc = ModbusUtility.CalculateCrc(frame, 0, frame.Length - 2);
            return crc[0] == frame[frame.Length - 2] && crc[1] == frame[frame.Length - 1];
        }
    }
}
