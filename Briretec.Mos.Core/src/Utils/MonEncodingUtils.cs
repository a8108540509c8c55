using System;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Byte and bit helpers for device registers: byte and word order, the halves of a 16-bit
    /// register, single bits, and the size and end of an address block in protocol units.
    /// </summary>
    public static class MonEncodingUtils
    {
        /// <summary>
        /// Swaps the bytes of every pair: 01 02 03 04 becomes 02 01 04 03. A last odd byte stays.
        /// </summary>
        public static byte[] SwapEveryTwoBytes(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));

            var result = (byte[])bytes.Clone();
            for (var i = 0; i + 1 < result.Length; i += 2)
            {
                result[i] = bytes[i + 1];
                result[i + 1] = bytes[i];
            }

            return result;
        }

        /// <summary>
        /// Swaps the two 16-bit words of every 4 bytes: 01 02 03 04 becomes 03 04 01 02. Bytes past
        /// the last whole group of 4 stay.
        /// </summary>
        public static byte[] SwapWords(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));

            var result = (byte[])bytes.Clone();
            for (var i = 0; i + 3 < result.Length; i += 4)
            {
                result[i] = bytes[i + 2];
                result[i + 1] = bytes[i + 3];
                result[i + 2] = bytes[i];
                result[i + 3] = bytes[i + 1];
            }

            return result;
        }

        /// <summary>
        /// Swaps the two bytes of a 16-bit value: 0x1234 becomes 0x3412.
        /// </summary>
        public static ushort SwapBytes(ushort value)
        {
            return (ushort)((value << 8) | (value >> 8));
        }

        /// <summary>
        /// The high byte of a 16-bit value.
        /// </summary>
        public static byte GetMsb(ushort value)
        {
            return (byte)(value >> 8);
        }

        /// <summary>
        /// The low byte of a 16-bit value.
        /// </summary>
        public static byte GetLsb(ushort value)
        {
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// The value with its high byte replaced.
        /// </summary>
        public static ushort ReplaceMsb(ushort value, byte msb)
        {
            return (ushort)((value & 0x00FF) | (msb << 8));
        }

        /// <summary>
        /// The value with its low byte replaced.
        /// </summary>
        public static ushort ReplaceLsb(ushort value, byte lsb)
        {
            return (ushort)((value & 0xFF00) | lsb);
        }

        /// <summary>
        /// Whether the bit (0 is the lowest) of the value is set.
        /// </summary>
        public static bool GetBitState(ushort value, int bitIndex)
        {
            if (bitIndex < 0 || bitIndex > 15) throw new ArgumentOutOfRangeException(nameof(bitIndex));

            return (value & (1 << bitIndex)) != 0;
        }

        /// <summary>
        /// The 16-bit value with the bit set or cleared, as its two bytes in the order of
        /// BitConverter.
        /// </summary>
        public static byte[] SetBitState(ushort value, int bitIndex, bool state)
        {
            if (bitIndex < 0 || bitIndex > 15) throw new ArgumentOutOfRangeException(nameof(bitIndex));

            var mask = (ushort)(1 << bitIndex);
            var result = state ? (ushort)(value | mask) : (ushort)(value & ~mask);
            return BitConverter.GetBytes(result);
        }

        /// <summary>
        /// The byte with the bit set or cleared, as a one-byte array.
        /// </summary>
        public static byte[] SetBitState(byte value, uint bitIndex, bool state)
        {
            if (bitIndex > 7) throw new ArgumentOutOfRangeException(nameof(bitIndex));

            var mask = (byte)(1 << (int)bitIndex);
            return new[] { state ? (byte)(value | mask) : (byte)(value & ~mask) };
        }

        /// <summary>
        /// The bytes that the given number of elements of the data type take; 0 without a type.
        /// </summary>
        public static uint CalculateSizeInBytes(MonDataType dataType, uint numberOfElements)
        {
            if (dataType == null)
            {
                return 0;
            }

            return numberOfElements * dataType.GetSingleSize();
        }

        /// <summary>
        /// The protocol units (registers, words) that the bytes take, a started unit counting
        /// whole: 3 bytes in 2-byte units take 2 units.
        /// </summary>
        public static uint CalculateSizeInUnits(uint sizeInBytes, uint bytesPerUnit)
        {
            if (bytesPerUnit == 0)
            {
                return sizeInBytes;
            }

            return (sizeInBytes + bytesPerUnit - 1) / bytesPerUnit;
        }

        /// <summary>
        /// The last unit of a block, included: 10 units from 100 end at 109. An empty block ends
        /// at its start.
        /// </summary>
        public static uint CalculateEndAddress(uint startAddress, uint sizeInUnits)
        {
            return sizeInUnits == 0 ? startAddress : startAddress + sizeInUnits - 1;
        }

        /// <summary>
        /// The last unit of a block of elements of the data type, included.
        /// </summary>
        public static uint CalculateEndAddress(uint startAddress, MonDataType dataType, uint numberOfElements, uint bytesPerUnit)
        {
            return CalculateEndAddress(startAddress,
                CalculateSizeInUnits(CalculateSizeInBytes(dataType, numberOfElements), bytesPerUnit));
        }

        /// <summary>
        /// The type name as address texts show it next to an element count: the name of a single
        /// element, so "FLOAT" for FLOAT[] (the address parsers add "[]" back).
        /// </summary>
        public static string GetDataTypeStringForDisplayText(MonDataType dataType)
        {
            if (dataType == null) throw new ArgumentNullException(nameof(dataType));

            var name = dataType.Name;
            if (dataType.IsArray && name.EndsWith(MonDataType.ARRAY_DATA_TYPE_POSTFIX, StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - MonDataType.ARRAY_DATA_TYPE_POSTFIX.Length);
            }

            return name;
        }
    }
}
