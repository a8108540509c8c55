/*
 * Shared Modbus helpers: block size limits and defaults, display texts for register and coil
 * addresses, and area lookup by address class. It also covers bit access inside 16-bit registers,
 * byte reordering of 32- and 64-bit values, and the operation-mode check for an address. Display
 * text joins the area digit from GetStartAddressPreffix with a five-digit start address, then
 * formats it by the register's data type. SwapDwords builds on SwapWords, and GetMaxBlockSize
 * reads the per-area limits configured on a device prototype.
 */
using System;
using System.Globalization;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Properties;
#pragma warning disable 1591, 693 // Missing XML comment for publicly visible type or member; Type parameter has the same name as the type parameter from outer type

namespace Briretec.Mos.Devices.Modbus
{
	public static class MonModbusUtils
	{
        /// <summary>
        /// Slave ID by default (according to specification).
        /// </summary>
        public const byte DEFAULT_SLAVE_ID = 1;
        /// <summary>
        /// Default read timeout in milliseconds.
        /// </summary>
        public const int DEFAULT_SLAVE_READ_TIMEOUT = 1000;
        /// <summary>
        /// Default write timeout in milliseconds.
        /// </summary>
        public const int DEFAULT_SLAVE_WRITE_TIMEOUT = 1000;

        /// <summary>
        /// Default number of retries in case of failed request.
        /// </summary>
		public const int DEFAULT_RETRIES = 3;
        
        /// <summary>
        /// A minimum number of elements in Numbers area.
        /// </summary>
        public const int MIN_NUMBERS_ELEMENTS = 1;

        /// <summary>
        /// A minimum number of elements in Coils area.
        /// </summary>
        public const int MIN_COILS_ELEMENTS = 1;
        /// <summary>
        /// A minimum size of a block in Coils area, in bits.
        /// </summary>
        public const int MIN_COILS_BLOCK_SIZE = 1;
        /// <summary>
        /// Maximum size of a block in Coils area (according to Modbus specification), in bits.
        /// </summary>
        public const int MAX_COILS_BLOCK_SIZE = 2000;

        /// <summary>
        /// Minimum size of a block in Numbers area, in words (registers).
        /// </summary>
        public const int MIN_NUMBERS_BLOCK_SIZE = 4;
        /// <summary>
        /// Maximum size of a block in Numbers area(according to Siemens Manual) in registers.
        /// </summary>
        public const uint MAX_NUMBERS_BLOCK_SIZE = 120;
        /// <summary>
        /// Maximum size of a block in Numbers area(according to Modbus Specification), in registers.
        /// </summary>
        public const int MAX_MODBUS_NUMBERS_BLOCK_SIZE_ISO = 125;

        /// <summary>
        /// A default size of a block in coils area.
        /// </summary>
        public const uint DEFAULT_OUTPUT_COILS_BLOCK_SIZE = 2000;
        /// <summary>
        /// A default size of a block in coils area.
        /// </summary>
        public const uint DEFAULT_INPUT_COILS_BLOCK_SIZE = 2000;

        /// <summary>
        /// A default size of a block in numbers area.
        /// </summary>
        public const uint DEFAULT_INTERNAL_REGISTERS_BLOCK_SIZE = 120;

        /// <summary>
        /// A default size of a block in numbers area.
        /// </summary>
        public const uint DEFAULT_HOLDING_REGISTERS_BLOCK_SIZE = 120;
        
        public const string HOLDING_REGISTERS_AREA_DISPLAY_NAME = "Holding Registers";
        
        public const string INTERNAL_REGISTERS_AREA_DISPLAY_NAME = "Internal Registers";

        public const string INPUT_COILS_AREA_DISPLAY_NAME = "Input Coils";

        public const string OUTPUT_COILS_AREA_DISPLAY_NAME = "Output Coils";

        /// <summary>
        /// Picks the template by data type in a fixed order: arrays and variable-size types first,
        /// then a single bit, then a single byte (high or low half), and otherwise a typed
        /// register. A boolean array is therefore shown as an array, not as a bit.
        /// </summary>
        public static string GetModbusNumericRegitsterDisplayText(IMonNumericRegister register)
        {
            if (register == null)
            {
                throw new ArgumentNullException(nameof(register));
            }

            var prefix = GetStartAddressPreffix(register);
            // The area digit is followed by the start address padded to five digits, e.g. a
            // holding register at 17 gives "400017" and an output coil at 17 gives "000017".
            var addressText = prefix.ToString() + register.StartAddress.ToString("00000", CultureInfo.InvariantCulture);

            if (register.DataType.IsArray || register.DataType.HasVariableSize)
            {
                return string.Format(CultureInfo.InvariantCulture, Resources.MonNumericRegister_TypedArrayDisplayTextFormat,
                    addressText, register.NumberOfElements, MonEncodingUtils.GetDataTypeStringForDisplayText(register.DataType));
            }

            if (register.DataType is MonBooleanDataType)
            {
                return string.Format(CultureInfo.InvariantCulture, Resources.MonNumericRegister_BitTemplateDisplayText,
                    addressText, register.BitIndex);
            }

            if (register.DataType is MonByteDataType)
            {
                // IsMsb picks the template for the high-order byte; otherwise the low-order byte
                // template is used.
                if (register.IsMsb)
                {
                    return string.Format(CultureInfo.InvariantCulture, Resources.MonModbusNumericRegister_MSBTemplate, addressText);
                }

                return string.Format(CultureInfo.InvariantCulture, Resources.MonModbusNumericRegister_LSBTemplate, addressText);
            }

            return string.Format(CultureInfo.InvariantCulture, Resources.MonNumericRegister_TypedRegisterDisplayText,
                addressText, MonEncodingUtils.GetDataTypeStringForDisplayText(register.DataType));
        }

        /// <summary>
        /// Coil addresses have only two forms: an array with its element count, or a single
        /// element.
        /// </summary>
        public static string GetModbusBooleanRegitsterDisplayText(IMonBooleanRegister register)
        {
            if (register == null)
            {
                throw new ArgumentNullException(nameof(register));
            }

            var prefix = GetStartAddressPreffix(register);
            var addressText = prefix.ToString() + register.StartAddress.ToString("00000", CultureInfo.InvariantCulture);

            if (register.DataType.IsArray || register.DataType.HasVariableSize)
            {
                return string.Format(CultureInfo.InvariantCulture, Resources.CoilsRegisterDisplayTextArrayFormat,
                    addressText, register.NumberOfElements);
            }

            return string.Format(CultureInfo.InvariantCulture, Resources.MonModbusRegister_DisplayTextOneElement, addressText);
        }

        /// <summary>
        /// Maps the address class, or its prototype, to the leading digit of its display address: 0
        /// output coils, 1 input coils, 3 internal registers, 4 holding registers.
        /// </summary>
        public static ushort GetStartAddressPreffix(IMonCommonModbusAddress address)
        {
            if (address is MonHoldingRegister || address is MonHoldingRegisterPrototype)
            {
                return 4;
            }

            if (address is MonInputCoils || address is MonInputCoilsPrototype)
            {
                return 1;
            }

            if (address is MonInternalRegister || address is MonInternalRegisterPrototype)
            {
                return 3;
            }

            if (address is MonOutputCoils || address is MonOutputCoilsPrototype)
            {
                return 0;
            }

            // Any other address class, including null, is rejected here.
            throw new NotSupportedException();
        }

        public static byte[] SetBitState(ushort src, int bitIndex, bool state, bool reverseBitOrdering)
        {
            // With reversed ordering the index counts from the other end of the 16-bit word, so
            // bit 3 becomes bit 12.
            bitIndex = reverseBitOrdering ? 15 - bitIndex : bitIndex;
            return MonEncodingUtils.SetBitState(src, bitIndex, state);
        }

        public static bool GetBitState(byte[] bytes, int bitIndex, bool reverseBitOrdering)
        {
            // Only the first two bytes are read, in the machine's byte order, so the array needs
            // at least two elements.
            var value = BitConverter.ToUInt16(bytes, 0);
            var index = bitIndex;
            if (reverseBitOrdering)
            {
                index = 15 - bitIndex;
            }

            return MonEncodingUtils.GetBitState(value, index);
        }

        /// <summary>
        /// Reorders an 8-byte value for 64-bit types. Each 4-byte half is word-swapped by SwapWords
        /// with the same flag, then the halves are kept in place or exchanged according to
        /// firstDwordLowIn64BitTypes.
        /// </summary>
        public static byte[] SwapDwords([NotNull] byte[] bytes, bool firstWordLowIn32BitTypes, bool firstDwordLowIn64BitTypes)
        {
            // Null and any array that is not exactly 8 bytes long are both rejected.
            if (bytes == null || bytes.Length != 8)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            var firstDword = new[] { bytes[0], bytes[1], bytes[2], bytes[3] };
            var secondDword = new[] { bytes[4], bytes[5], bytes[6], bytes[7] };
            const int dwordSize = 4;

            firstDword = SwapWords(firstDword, firstWordLowIn32BitTypes);
            secondDword = SwapWords(secondDword, firstWordLowIn32BitTypes);

            var result = new byte[8];
            // Example with both flags false: bytes 1..8 become halves 3,4,1,2 and 7,8,5,6, giving
            // 7,8,5,6,3,4,1,2.
            if (firstDwordLowIn64BitTypes)
            {
                Buffer.BlockCopy(firstDword, 0, result, 0, dwordSize);
                Buffer.BlockCopy(secondDword, 0, result, dwordSize, dwordSize);
            }
            else
            {
                Buffer.BlockCopy(secondDword, 0, result, 0, dwordSize);
                Buffer.BlockCopy(firstDword, 0, result, dwordSize, dwordSize);
            }

            return result;
        }

        /// <summary>
        /// Keeps or exchanges the two 2-byte words of a 4-byte value; the byte order inside each
        /// word is never changed, and a new array is returned.
        /// </summary>
        public static byte[] SwapWords([NotNull] byte[] bytes, bool firstWordLowIn32BitDataTypes)
        {
            // Null or any length other than 4 throws, so callers must pass exactly one 32-bit
            // value.
            if (bytes == null || bytes.Length != 4)
            {
                throw new ArgumentException(nameof(bytes));
            }

            var firstWord = new[] { bytes[0], bytes[1] };
            var secondWord = new[] { bytes[2], bytes[3] };
            const int wordSize = 2;

            var result = new byte[4];
            // When true the words stay in place; when false A,B,C,D becomes C,D,A,B.
            if (firstWordLowIn32BitDataTypes)
            {
                Buffer.BlockCopy(firstWord, 0, result, 0, wordSize);
                Buffer.BlockCopy(secondWord, 0, result, wordSize, wordSize);
            }
            else
            {
                Buffer.BlockCopy(secondWord, 0, result, 0, wordSize);
                Buffer.BlockCopy(firstWord, 0, result, wordSize, wordSize);
            }

            return result;
        }

        /// <summary>
        /// Walks from the address to its device and, for a non-primary device, up the tree to a
        /// primary Modbus device, whose operation mode decides the result.
        /// </summary>
        public static bool IsReadOnlyOperationMode(MonModbusDataAddress address)
        {
            var device = address?.Parent?.Device as IMonModbusDevice;
            if (device == null)
            {
                // An address without a parent, or whose device is not a Modbus device, is reported
                // as read-only.
                return true;
            }

            var primaryDevice = device as IMonPrimaryModbusDevice;
            if (!(device is IMonPrimaryModbusDevice))
            {
                // The lambdas give FindParent the step to a parent and the stop test; the explicit
                // cast means each parent it steps to must be an IMonModbusDevice.
                primaryDevice = (IMonPrimaryModbusDevice) MonTreeUtils.FindParent<IMonModbusDevice>(device,
                    x => (IMonModbusDevice) x.GetParent(),
                    x => x is IMonPrimaryModbusDevice);
            }

            // True only when a primary device was found and it runs as master; any other mode, or
            // no primary device at all, gives false.
            return primaryDevice != null && primaryDevice.OperationMode == MonModbusOperationMode.Master;
        }

        /// <summary>
        /// Same class-to-area mapping as GetStartAddressPreffix, but it returns the area enum; each
        /// address class and its prototype map to the same area.
        /// </summary>
        public static MonModbusAddressType GetAreaByAddress([Briretec.Mos.Core.Annotations.NotNull] IMonCommonModbusAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            if (address is MonInputCoils || address is MonInputCoilsPrototype)
            {
                return MonModbusAddressType.InputCoils;
            }

            if (address is MonOutputCoils || address is MonOutputCoilsPrototype)
            {
                return MonModbusAddressType.OutputCoils;
            }

            if (address is MonHoldingRegister || address is MonHoldingRegisterPrototype)
            {
                return MonModbusAddressType.HoldingRegisters;
            }

            if (address is MonInternalRegister || address is MonInternalRegisterPrototype)
            {
                return MonModbusAddressType.InternalRegisters;
            }

            // Unlike GetStartAddressPreffix, an unknown class throws ArgumentOutOfRangeException
            // here, while null is rejected up front.
            throw new ArgumentOutOfRangeException(nameof(address));
        }

        /// <summary>
        /// Returns the block size that the device prototype configures for the area; an undefined
        /// enum value throws.
        /// </summary>
        public static uint GetMaxBlockSize(MonModbusAddressType area, IMonModbusDevicePrototype prototype)
        {
            switch (area)
            {
                case MonModbusAddressType.InputCoils:
                    return prototype.InputCoilsBlockSize;
                case MonModbusAddressType.OutputCoils:
                    return prototype.OutputCoilsBlockSize;
                case MonModbusAddressType.InternalRegisters:
                    return prototype.InternalRegistersBlockSize;
                case MonModbusAddressType.HoldingRegisters:
                    return prototype.HoldingRegistersBlockSize;
                default:
                    throw new ArgumentOutOfRangeException(nameof(area), area, null);
            }
        }

        /// <summary>
        /// Extension giving the byte size of one addressing unit: 2 for a numeric register, since
        /// each register is a 16-bit word, and 1 for a coil address.
        /// </summary>
        public static uint GetBytesPerUnit(this IMonCommonByteBlockDataAddress owner)
        {
            if (owner is IMonNumericRegister)
            {
                return 2;
            }

            if (owner is IMonBooleanRegister)
            {
                return 1;
            }

            // Any other block address type throws ArgumentException.
            throw new ArgumentException(nameof(owner));
        }
    }
}
