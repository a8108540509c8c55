/*
 * Converts between S7 byte layouts and the runtime's data types, and classifies S7 error codes.
 * ProcessBytes reorders each element read from the PLC according to its element size. EncodeBytes
 * builds the bytes for a write, reusing ProcessBytes for types that are neither strings nor
 * date-times. MonS7SpecificException turns an S7 error code into a message and decides whether it
 * counts as a communication failure, which PollReadWriteErrorInterceptor relies on.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Sharp7;

namespace Briretec.Mos.Devices.Runtime.S7 {
	public static class MonS7RuntimeUtils {
		
		#region fields

		private const byte FILL_BYTE = 0;

		#endregion

		#region public functions
		
		/// <summary>
		/// Maps a memory type to the numeric area code used for the S7 client; only I, Q, M and DB
		/// are handled, and any other value throws ArgumentOutOfRangeException.
		/// </summary>
		public static int GetS7AreaByMemoryType(this MonS7MemoryType memoryType) {
			switch (memoryType) {
				case MonS7MemoryType.I:
					return 0x81;
				case MonS7MemoryType.Q:
					return 0x82;
				case MonS7MemoryType.M:
					return 0x83;
				case MonS7MemoryType.DB:
					return 0x84;
				default: throw new ArgumentOutOfRangeException(nameof(memoryType), memoryType, null);
			}
		}

		/// <summary>
		/// Splits rawBytes into chunks of the data type's single size. Chunks of 2 bytes or more
		/// get SwapEveryTwoBytes, and 4-byte chunks also get SwapWords. Date-time chunks are
		/// replaced by the runtime encoding of the value Sharp7 reads from the unswapped chunk.
		/// Single-byte chunks are copied unchanged, and an 8-byte chunk gets only the pair swap.
		/// </summary>
		public static byte[] ProcessBytes(byte[] rawBytes, MonS7DataAddressPrototype address) {
			var result = new List<byte>((int)address.SizeInUnits);

			foreach (var bytes in MonDataType.SplitBytes(rawBytes, address.DataType.GetSingleSize())) {
				if (address.DataType.GetSingleSize() >= 2) {
					var temp = MonEncodingUtils.SwapEveryTwoBytes(bytes);

					if (address.DataType.GetSingleSize() == 4)
						temp = MonEncodingUtils.SwapWords(temp);

					if (address.DataType is MonDateTimeDataType)
						temp = MonDataType.DateTime.GetBytes(Sharp7.S7.GetDateTimeAt(bytes, 0));

					result.AddRange(temp);
				} else {
					result.AddRange(bytes);
				}
			}

			return result.ToArray();
		}


		/// <summary>
		/// Booleans need the cached byte currently held for the address: the bit at BitIndex is set
		/// in that byte, so the written byte is built from the cached one rather than from value
		/// alone. A null cachedValue throws ArgumentNullException.
		/// </summary>
		public static byte[] EncodeBytes(MonS7DataAddressPrototype address, object value, byte? cachedValue) {
			var bytes = address.DataType.GetBytes(value);

			if (address.DataType == MonDataType.Boolean) {
				if (cachedValue == null)
					throw new ArgumentNullException(nameof(cachedValue));

				var boolValue = (bool)value;
				bytes = MonEncodingUtils.SetBitState(cachedValue.Value, address.BitIndex, boolValue);
			}

			// Strings are encoded as ASCII and zero-padded to SizeInUnits, so "HELLO" with 3
			// elements and 4 units gives the bytes of "HEL" followed by one 0; characters outside
			// ASCII become '?'.
			if (address.DataType == MonDataType.String) {
				var str = (string)value;

				// Truncate string by number of elements.
				int length = (int)Math.Min(str.Length, address.NumberOfElements);
				byte[] stringBytes = Encoding.ASCII.GetBytes(str.ToCharArray(), 0, length);

				var truncated = new byte[address.SizeInUnits];

				truncated.Fill(FILL_BYTE);
				Buffer.BlockCopy(stringBytes, 0, truncated, 0, length);
				bytes = truncated;
			} else if (address.DataType is MonDateTimeDataType) {
				// Rewrites the buffer in place with Sharp7's date-time layout of the value it
				// decodes to.
				Sharp7.S7.SetDateTimeAt(bytes, 0, (DateTime)address.DataType.GetValue(bytes));
			} else {
				bytes = ProcessBytes(bytes, address);
			}

			// Longer results are cut to SizeInUnits, so 4 encoded bytes with SizeInUnits 2 keep
			// only the first 2; shorter results are returned as they are.
			if (bytes.Length > address.SizeInUnits) {
				var temp = new byte[address.SizeInUnits];

				bytes.CopyToEx(0, temp, 0, (int)address.SizeInUnits);
				return temp;
			}

			return bytes;
		}
		
		#endregion
	}

	public class MonS7SpecificException : Exception {
		/// <summary>
		/// The exception message is the S7 client's text for the code.
		/// </summary>
		public MonS7SpecificException(int errorCode) : base(S7Client.ErrorText(errorCode)) {
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; }

		/// <summary>
		/// Out-of-range codes are checked first and answer false; otherwise only the listed codes
		/// count as communication errors, and any other code gives false.
		/// </summary>
		public bool IsCommunicationError() {
			if (IsOutOfRangeError())
				return false;

			switch (ErrorCode) {
				case 0x00000001:
				case 0x00000002:
				case 0x00000003:
				case 0x00000004:
				case 0x00000005:
				case 0x00000006:
				case 0x00000007:
				case 0x00000008:
				case 0x00000009:
				case 0x00002751:
				case 0x00010000:
				case 0x00030000:
				case 0x00040000:
					return true;
			}

			return false;
		}

		public bool IsOutOfRangeError() {
			switch (ErrorCode) {
				case 0x00900000:
				case 0x00C00000:
					return true;
			}

			return false;
		}
	}
}
