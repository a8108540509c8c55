// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.Globalization;
using System.Text;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility
{
    /// <summary>
    /// Checksums and hex text of the serial Modbus framings.
    /// </summary>
    public static class ModbusUtility
    {
        /// <summary>
        /// CRC-16/MODBUS (polynomial 0xA001 reflected, start 0xFFFF), low byte first as sent on the line.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            return CalculateCrc(data, 0, data.Length);
        }

        public static byte[] CalculateCrc(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (var i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else
                        crc >>= 1;
                }
            }

            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        /// <summary>
        /// Longitudinal redundancy check of Modbus ASCII: the two's complement of the byte sum.
        /// </summary>
        public static byte CalculateLrc(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            byte lrc = 0;
            foreach (var b in data)
                lrc += b;

            return (byte)((lrc ^ 0xFF) + 1);
        }

        public static byte[] HexToBytes(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException(nameof(hex));
            if (hex.Length % 2 != 0)
                throw new FormatException("Hex string must have an even number of characters.");

            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return bytes;
        }

        /// <summary>
        /// The bytes as upper-case hex digits in ASCII, two characters a byte.
        /// </summary>
        public static byte[] GetAsciiBytes(byte[] numbers)
        {
            var text = new StringBuilder(numbers.Length * 2);
            foreach (var b in numbers)
                text.Append(b.ToString("X2", CultureInfo.InvariantCulture));

            return Encoding.ASCII.GetBytes(text.ToString());
        }
    }
}
