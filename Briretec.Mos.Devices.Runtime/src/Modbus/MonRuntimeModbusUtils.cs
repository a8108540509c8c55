/*
 * Converts tag values between the raw register and coil arrays exchanged with a Modbus device and
 * the byte or word layouts the runtime uses, and sorts exceptions into communication failures or
 * not. DecodeWords and DecodeFlags cut one tag's span out of a larger read block by its start
 * index. DecodeWords then reorders bytes, words and double words according to the device
 * prototype's flags. EncodeWords applies the same reorderings in the opposite direction to build
 * the words to write. For single bits and single bytes inside a register, encoding needs the
 * register's current word, because only part of that word changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Briretec.Common.Errors;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public static class MonRuntimeModbusUtils
    {
        #region constants

        /// <summary>
        /// Padding byte written into the unused tail of byte-array and string buffers before
        /// encoding.
        /// </summary>
        public const byte FILL_BYTE = 0;

        #endregion

        #region public functions

        /// <summary>
        /// Преобразует массив слов, полученных из ModBus в массив байт с учетом типа входного регистра
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="input">Исходный массив значений</param>
        /// <param name="address">Адрес регистра</param>
        /// <param name="modbusProt"></param>
        /// <returns>Массив с данными, извлеченными с устройства</returns>
        public static byte[] DecodeWords(uint startIndex, ushort[] input, MonNumericRegisterPrototype address, IMonModbusDevicePrototype modbusProt)
        {
            // Registers are 16-bit, so the tag occupies SizeInUnits * 2 bytes; a float spread over
            // 2 registers yields 4 bytes.
            var count = (int) address.SizeInUnits * 2;
            var data = new byte[count];

            // startIndex counts registers while BlockCopy offsets count bytes, hence the doubling:
            // startIndex 3 begins at byte 6 of the read block.
            Buffer.BlockCopy(input, (int) (startIndex * 2), data, 0, data.Length);

            // Bytes inside each word are swapped for little-endian devices; strings are left out
            // here because they have their own SwapBytesInString option below.
            if (!modbusProt.UseBigEndianByteOrder && address.DataType != MonDataType.String)
                data = MonEncodingUtils.SwapEveryTwoBytes(data);

            byte[] decodedRawValue;

            // Boolean tags extract one bit from the word, and BitConverter turns the resulting
            // bool into a one-byte array.
            if (address.DataType == MonDataType.Boolean)
                decodedRawValue = BitConverter.GetBytes(MonModbusUtils.GetBitState(data, (int) address.BitIndex, modbusProt.ReverseBitOrdering));
            else if (address.DataType == MonDataType.Byte)
                decodedRawValue = address.IsMsb ? new[] {MonEncodingUtils.GetMsb(BitConverter.ToUInt16(data, 0))} : new[] {MonEncodingUtils.GetLsb(BitConverter.ToUInt16(data, 0))};
            else if (address.DataType == MonDataType.ByteArray)
            {
                // Byte arrays are cut to SizeInBytes, dropping any padding byte left in the last
                // register.
                decodedRawValue = new byte[address.SizeInBytes];
                Buffer.BlockCopy(data, 0, decodedRawValue, 0, decodedRawValue.Length);
            }
            else if (address.DataType == MonDataType.String)
            {
                decodedRawValue = new byte[address.SizeInBytes];

                // The string swap is applied to bytes still in device order, since the general
                // swap above skipped strings.
                if (modbusProt.SwapBytesInString)
                    Buffer.BlockCopy(MonEncodingUtils.SwapEveryTwoBytes(data).ToArray(), 0, decodedRawValue, 0, decodedRawValue.Length);
                else
                    Buffer.BlockCopy(data, 0, decodedRawValue, 0, decodedRawValue.Length);
            }
            else
            {
                var rawValueList = new List<byte>();

                // A numeric tag may hold several elements, so SplitBytes yields one chunk per
                // element and reordering happens per value; two DINTs in 4 registers give two
                // 4-byte chunks.
                foreach (var word in MonDataType.SplitBytes(data, address.DataType.GetSingleSize()))
                {
                    // 16-bit types need no word reordering, 32-bit types reorder their two words
                    // by FirstWordLowIn32Bit, 64-bit types also reorder their two double words by
                    // FirstDwordLowIn64Bit, and any other type is rejected.
                    if (address.DataType is MonWordDataType || address.DataType is MonIntDataType)
                        rawValueList.AddRange(word);
                    else if (address.DataType is MonDwordDataType || address.DataType is MonDintDataType || address.DataType is MonFloatDataType)
                        rawValueList.AddRange(MonModbusUtils.SwapWords(word, modbusProt.FirstWordLowIn32Bit));
                    else if (address.DataType is MonDoubleDataType || address.DataType is MonLongDataType || address.DataType is MonQwordDataType || address.DataType is MonDateTimeDataType)
                        rawValueList.AddRange(MonModbusUtils.SwapDwords(word, modbusProt.FirstWordLowIn32Bit, modbusProt.FirstDwordLowIn64Bit));
                    else
                        throw new NotSupportedException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
                }

                decodedRawValue = rawValueList.ToArray();
            }

            return decodedRawValue;
        }

        /// <summary>
        /// Turns coil or discrete-input states into one byte per flag and returns the SizeInUnits
        /// bytes beginning at startIndex; because each flag is a single byte, startIndex is used
        /// directly as a byte offset.
        /// </summary>
        public static byte[] DecodeFlags(uint startIndex, bool[] input, MonBooleanRegisterPrototype address, IMonModbusDevicePrototype modbusProt)
        {
            var result = input.SelectMany(x => BitConverter.GetBytes(x)).ToArray();

            var rawValue = new byte[address.SizeInUnits];

            Buffer.BlockCopy(result, (int) startIndex, rawValue, 0, rawValue.Length);

            return rawValue;
        }

        /// <summary>
        /// Преобразует массив байт в массив слов, предназначенных для записи в ModBus с учетом типа выходного
        /// регистра и размера резервируемой для тега памяти
        /// </summary>
        /// <param name="prototype"></param>
        /// <param name="address">Адрес памяти для выходного регистра в ModBus-устройстве</param>
        /// <param name="value">Массив байт, подлежащих преобразованию</param>
        /// <param name="valueCache"></param>
        /// <returns>Преобразованный массив, готовый к записи в ModBus-устройство</returns>
        public static ushort[] EncodeWords(IMonModbusDevicePrototype prototype, MonNumericRegisterPrototype address, object value, ushort? valueCache)
        {
            // Words are collected first; the little-endian swap and the length cap at the end
            // apply to every branch.
            var dataList = new List<ushort>();

            if (address.DataType == MonDataType.Boolean)
            {
                // Bit and byte tags share a register with other data, so the current register word
                // must be supplied to rewrite only the targeted part.
                if (valueCache == null)
                    throw new ArgumentNullException(nameof(valueCache));

                var rawValue = valueCache.Value;

                // The cached word is brought into the same orientation DecodeWords uses, so
                // BitIndex and IsMsb pick the same bit or byte on read and write; the swap at the
                // end restores device order.
                if (!prototype.UseBigEndianByteOrder)
                    rawValue = MonEncodingUtils.SwapBytes(rawValue);

                var data = MonModbusUtils.SetBitState(rawValue, (int) address.BitIndex, (bool) value, prototype.ReverseBitOrdering);

                dataList.Add(BitConverter.ToUInt16(data, 0));
            }
            else if (address.DataType == MonDataType.Byte)
            {
                if (valueCache == null)
                    throw new ArgumentNullException(nameof(valueCache));

                var rawValue = valueCache.Value;

                if (!prototype.UseBigEndianByteOrder)
                    rawValue = MonEncodingUtils.SwapBytes(rawValue);

                ushort data;
                // Convert.ToByte accepts any convertible numeric value and throws
                // OverflowException outside 0 to 255.
                var pureValue = Convert.ToByte(value);

                if (address.IsMsb)
                    data = MonEncodingUtils.ReplaceMsb(rawValue, pureValue);
                else
                    data = MonEncodingUtils.ReplaceLsb(rawValue, pureValue);

                dataList.Add(data);
            }
            else if (address.DataType == MonDataType.ByteArray)
            {
                var value1 = (byte[]) value;

                // The buffer spans the whole reserved area and is pre-filled with FILL_BYTE; input
                // beyond SizeInBytes is dropped.
                var data = new byte[address.SizeInUnits * 2];

                data.Fill(FILL_BYTE);
                Buffer.BlockCopy(value1, 0, data, 0, (int) Math.Min(address.SizeInBytes, value1.Length));

                for (var i = 0; i < data.Length / 2; i++)
                {
                    // Words starting past the end of the input are not emitted, so short input
                    // writes fewer registers: 3 bytes into 4 registers give 2 words, the second
                    // holding byte 3 and a FILL_BYTE.
                    if (i * 2 >= value1.Length) continue;

                    dataList.Add(BitConverter.ToUInt16(data, i * 2));
                }
            }
            else if (address.DataType == MonDataType.String)
            {
                var value1 = (string) value;

                // At most NumberOfElements characters are encoded; ASCII encoding replaces
                // characters outside its range with '?'.
                var s = (int) Math.Min(value1.Length, address.NumberOfElements);
                var asciiBytes = Encoding.ASCII.GetBytes(value1.ToCharArray(), 0, s);

                // The padded string buffer is written in full, so characters left over from a
                // longer earlier value are overwritten with FILL_BYTE.
                var data = new byte[address.SizeInUnits * 2];

                data.Fill(FILL_BYTE);
                Buffer.BlockCopy(asciiBytes, 0, data, 0, s);

                if (prototype.SwapBytesInString)
                    Buffer.BlockCopy(MonEncodingUtils.SwapEveryTwoBytes(data).ToArray(), 0, data, 0, data.Length);

                for (var i = 0; i < data.Length / 2; i++)
                    dataList.Add(BitConverter.ToUInt16(data, i * 2));
            }
            else
            {
                // GetBytes serialises the value, and each element is then reordered the same way
                // DecodeWords reorders it on reading.
                foreach (var word in MonDataType.SplitBytes(address.DataType.GetBytes(value), address.DataType.GetSingleSize()))
                {
                    byte[] bytes;

                    if (address.DataType is MonWordDataType || address.DataType is MonIntDataType)
                        bytes = word;
                    else if (address.DataType is MonDwordDataType || address.DataType is MonDintDataType || address.DataType is MonFloatDataType)
                        bytes = MonModbusUtils.SwapWords(word, prototype.FirstWordLowIn32Bit);
                    else if (address.DataType is MonDoubleDataType || address.DataType is MonLongDataType || address.DataType is MonQwordDataType || address.DataType is MonDateTimeDataType)
                        bytes = MonModbusUtils.SwapDwords(word, prototype.FirstWordLowIn32Bit, prototype.FirstDwordLowIn64Bit);
                    else
                        throw new NotSupportedException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);

                    for (var i = 0; i < bytes.Length / 2; i++)
                        dataList.Add(BitConverter.ToUInt16(bytes, i * 2));
                }
            }

            // For little-endian devices every word has its bytes swapped, so 0x1234 is sent as
            // 0x3412; strings rely on SwapBytesInString instead.
            if (!prototype.UseBigEndianByteOrder && address.DataType != MonDataType.String)
            {
                for (var i = 0; i < dataList.Count; i++)
                    dataList[i] = MonEncodingUtils.SwapBytes(dataList[i]);
            }

            // Words beyond the tag's reserved SizeInUnits are cut off, so registers after the tag
            // are not written.
            if (dataList.Count > address.SizeInUnits)
            {
                var tempList = new ushort[address.SizeInUnits];
                dataList.CopyTo(0, tempList, 0, (int) address.SizeInUnits);
                dataList = new List<ushort>(tempList);
            }

            return dataList.ToArray();
        }

        /// <summary>
        /// Returns true for exception types counted as connection-level failures, including any
        /// exception whose inner exception is a SocketException; everything else returns false.
        /// </summary>
        public static bool IsTcpCommunicationError(Exception error)
        {
            if (error is InvalidOperationException ||
                error is SocketException ||
                error is TimeoutException ||
                error is System.IO.IOException ||
                error is MonBadMessageException ||
                error is FormatException ||
                error.InnerException is SocketException)
                return true;

            return false;
        }

        #endregion
    }
}
