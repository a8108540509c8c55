/*
 * Turns a text Modbus address into a prototype. The input is uppercased and stripped of spaces,
 * then matched against five forms: plain register, register with array size, register with bit
 * index, register with type, and register with array size and type. The leading number picks the
 * prototype class and offset through GetAddressTypeFromStartAddress, and the remaining parts set
 * the data type, element count, byte half or bit index. Bad syntax, an unknown type name or a
 * number outside every range ends in an ArgumentException.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
	/// <summary>
	///     Представляет класс <see cref="IMonDataAddress"/> для протокола Modbus
	/// </summary>
	public class MonModbusDataAddressParser : MonDataAddressParser<MonModbusDataAddressPrototype>
	{
		/// <summary>
		///     The text representation of MSB portion of the data
		/// </summary>
		public const string MSB = "MSB";

		/// <summary>
		///     The text representation of LSB portion of the data
		/// </summary>
		public const string LSB = "LSB";

		internal readonly Regex regExpr = new Regex(
		"(?:(?<reg>^\\d+$)|(?<reg_arr>^\\d+\\[\\d+\\]$)|(?<bit>^\\d+[\\.]\\d+$)|(?<regt>^\\d+[\\@][A-Za-z]{1,25}$)|(?<regt_arr>^\\d+\\[\\d+\\][\\@][A-Za-z]{1,25}$))"
		, RegexOptions.Compiled | RegexOptions.CultureInvariant);
		#region Overrides of MonModbusDataAddressParser
		/// <summary>
		///     Производит синтаксический анализ строкового представления и извлекает значения свойств источника данных Modbus
		/// </summary>
		public override MonModbusDataAddressPrototype Parse(string input, MonPrototypeSettings settings)
		{
			if (string.IsNullOrWhiteSpace(input)) { throw new ArgumentException(Resources.DataAddressParser_InputStringCantBeEmpty); }

			// Uppercasing gives the MSB/LSB and type-name checks below a single case. Removing
			// spaces lets "100 [ 8 ]" match as "100[8]".
			var match = regExpr.Match(input.ToUpper(CultureInfo.InvariantCulture)
			                              .Replace(" ", string.Empty));
			if (!match.Success) { throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input)); }

			var regGroup = match.Groups["reg"];
			var regArrGroup = match.Groups["reg_arr"];
			var bitGroup = match.Groups["bit"];
			var regtGroup = match.Groups["regt"];
			var regtArrGroup = match.Groups["regt_arr"];

			if (regGroup.Success)
			{
				// uint.Parse throws OverflowException, not ArgumentException, when the digits
				// exceed uint.MaxValue.
				var regGroupIntVal = uint.Parse(regGroup.Value, NumberStyles.Any, CultureInfo.InvariantCulture);
				return GetAddressTypeFromStartAddress(regGroupIntVal, settings);
			}
			//Регистр с размером массива.
			if (regArrGroup.Success)
			{
				var regS = regArrGroup.Value.Split('@')[0];
				// For "100[8]", index0 is 3 and index1 is 5, so the address is "100" and the size
				// is the single character at position 4, "8".
				var index0 = regS.IndexOf("[", 0, StringComparison.OrdinalIgnoreCase);
				var index1 = regS.IndexOf("]", 0, StringComparison.OrdinalIgnoreCase);
				var startAddress = uint.Parse(regS.Substring(0, index0), NumberStyles.Any, CultureInfo.InvariantCulture);
				var proto = GetAddressTypeFromStartAddress(startAddress, settings);
				// A size above 65535 fails in ushort.Parse.
				var numberOfElements = ushort.Parse(regS.Substring((index0 + 1), index1 - index0 - 1), NumberStyles.Any, CultureInfo.InvariantCulture);
				// A size with no type gives the register family's default array type: booleans for
				// coils and words for numeric registers.
				proto.DataType = GetDefaultArrayType(proto);
				proto.NumberOfElements = numberOfElements;
				return proto;
			}

			if (bitGroup.Success)
			{
				var vals = bitGroup.Value.Split('.');
				var regGroupIntVal = uint.Parse(vals[0], NumberStyles.Any, CultureInfo.InvariantCulture);
				var bitGroupIntVal = ushort.Parse(vals[1], NumberStyles.Any, CultureInfo.InvariantCulture);
				var proto = GetAddressTypeFromStartAddress(regGroupIntVal, settings);
				// Coils are already single bits, so a bit index on a coil address is rejected.
				if (proto is IMonBooleanRegister)
				{
					throw new ArgumentException(Resources.MonModbusDataAddressParser_CoilsIsNotSupportedBitIndexerPattern);
				}

				if (proto is IMonNumericRegister numericProto)
				{
					// For "100.3", the register keeps its offset and reads bit 3 as a Boolean.
					numericProto.BitIndex = bitGroupIntVal;
					numericProto.DataType = MonDataType.Boolean;
				}

				return proto;
			}

			//Регистр с типом. В случае если 16 битный регистр с типом byte - то будет или MSB или LSB
			if (regtGroup.Success)
			{
				var regS = regtGroup.Value.Split('@');
				var regGroupIntVal = uint.Parse(regS[0], NumberStyles.Any, CultureInfo.InvariantCulture);
				var proto = GetAddressTypeFromStartAddress(regGroupIntVal, settings);
				var typeString = regS[1];

				//Обработка MSB LSB
				if (proto is IMonNumericRegister)
				{
					// The length check together with IndexOf amounts to a case-insensitive
					// equality test, so only exactly "LSB" or "MSB" selects a byte half.
					if ((typeString.Length == LSB.Length) && (typeString.IndexOf(LSB, StringComparison.OrdinalIgnoreCase) >= 0))
					{
						proto.DataType = MonDataType.Byte;
						((IMonNumericRegister)proto).IsMsb = false;
						return proto;
					}

					if ((typeString.Length == MSB.Length) && (typeString.IndexOf(MSB, StringComparison.OrdinalIgnoreCase) >= 0))
					{
						proto.DataType = MonDataType.Byte;
						((IMonNumericRegister)proto).IsMsb = true;
						return proto;
					}
				}

				// Any other name must be a key of MonDataType.DataTypes. Coil addresses always
				// reach this lookup, because MSB and LSB apply only to numeric registers.
				if (!MonDataType.DataTypes.ContainsKey(typeString))
				{
					throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, typeString));
				}

				proto.DataType = MonDataType.DataTypes[typeString];
				// A Byte type given by name instead of MSB/LSB sets IsMsb, as "@MSB" does.
				if (proto.DataType is MonByteDataType && proto is MonNumericRegisterPrototype)
				{
					((MonNumericRegisterPrototype)proto).IsMsb = true;
					return proto;
				}

				return proto;
			}

			//Регистр с типом-массивом.
			if (regtArrGroup.Success)
			{
				var regS = regtArrGroup.Value.Split('@');

				var rs0 = regS[0];
				var index0 = rs0.IndexOf("[", 0, StringComparison.OrdinalIgnoreCase);
				var index1 = rs0.IndexOf("]", 0, StringComparison.OrdinalIgnoreCase);
				var startAddress = uint.Parse(rs0.Substring(0, index0), NumberStyles.Any, CultureInfo.InvariantCulture);

				var addressProto = GetAddressTypeFromStartAddress(startAddress, settings);
				var arrSize = ushort.Parse(rs0.Substring((index0 + 1), (index1 - index0 - 1)), NumberStyles.Any, CultureInfo.InvariantCulture);
				var typeString = regS[1];

				// For "100[4]@name", the array type "name[]" is tried first. Failing that, the
				// plain type is accepted only if its size is variable.
				var arrayTypeString = regS[1] + "[]";
				MonDataType monDataType;
				if (MonDataType.DataTypes.TryGetValue(arrayTypeString, out monDataType) && monDataType.IsArray)
				{
					addressProto.DataType = monDataType;
				}
				else if (MonDataType.DataTypes.TryGetValue(typeString, out monDataType) && monDataType.HasVariableSize)
				{
					addressProto.DataType = monDataType;
				}
				else
				{
					throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, typeString));
				}

				// In both cases the bracketed size becomes the element count.
				addressProto.NumberOfElements = arrSize;
				return addressProto;
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Ranges are tested in order, and the first one that contains start wins. The output-coil
		/// branch stores start as given, while the other three store start minus their range
		/// minimum, which is the offset within that table. Every result starts with one element,
		/// and numeric registers start as whole-register reads (IsMsb false, bit 0).
		/// </summary>
		internal MonModbusDataAddressPrototype GetAddressTypeFromStartAddress(uint start, MonPrototypeSettings settings)
		{
			if ((MonModbusDataAddress.MIN_START_OUTPUT_COILS <= start) && (start <= MonModbusDataAddress.MAX_START_OUTPUT_COILS))
			{
				return new MonOutputCoilsPrototype(settings)
				{
					StartAddress = start,
					NumberOfElements = 1
				};
			}

			if ((MonModbusDataAddress.MIN_START_INPUT_COILS <= start) && (start <= MonModbusDataAddress.MAX_START_INPUT_COILS))
			{
				return new MonInputCoilsPrototype(settings)
				{
					StartAddress = start - MonModbusDataAddress.MIN_START_INPUT_COILS,
					NumberOfElements = 1,
				};
			}

			if ((MonModbusDataAddress.MIN_START_INTERNAL_REGISTERS <= start) && (start <= MonModbusDataAddress.MAX_START_INTERNAL_REGISTERS))
			{
				return new MonInternalRegisterPrototype(settings)
				{
					StartAddress = start - MonModbusDataAddress.MIN_START_INTERNAL_REGISTERS,
					NumberOfElements = 1,
					IsMsb = false,
					BitIndex = 0
				};
			}

			if ((MonModbusDataAddress.MIN_START_HOLDING_REGISTERS <= start) && (start <= MonModbusDataAddress.MAX_START_HOLDING_REGISTERS))
			{
				return new MonHoldingRegisterPrototype(settings)
				{
					StartAddress = start - MonModbusDataAddress.MIN_START_HOLDING_REGISTERS,
					NumberOfElements = 1,
					IsMsb = false,
					BitIndex = 0
				};
			}

			throw new ArgumentException(Resources.ModbusDataAddressParser_IncorrectStartAddress);
		}
		/// <summary>
		/// Chooses the array type used when an address gives a size but no type. Any other kind of
		/// address raises ArgumentException.
		/// </summary>
		internal MonDataType GetDefaultArrayType(IMonCommonByteBlockDataAddress address)
		{
			if (address is IMonBooleanRegister) { return MonDataType.BooleanArray; }
			if (address is IMonNumericRegister) { return MonDataType.WordArray; }
			throw new ArgumentException();
		}
	}
}
