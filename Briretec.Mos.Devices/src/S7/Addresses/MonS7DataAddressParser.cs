/*
 * Turns an S7 address string such as "DB10,DBX4.3" or "MW20" into an S7 address prototype. The
 * input is uppercased, stripped of spaces and matched against one regular expression. The
 * memory-type letters choose the concrete prototype class, and the other named groups then fill in
 * its DB number or start address, data type, bit index and element count. Invalid input stops the
 * parse with an ArgumentException, so no partly filled prototype is returned.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.S7.Addresses
{
    public class MonS7DataAddressParser : MonDataAddressParser<MonS7DataAddressPrototype>
    {
        public const string DB_NUMBER_SEPARATOR = ",";

        public override MonS7DataAddressPrototype Parse(string input, MonPrototypeSettings settings)
        {
            // Null, empty and whitespace-only input is rejected before any matching.
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(Resources.DataAddressParser_InputStringCantBeEmpty);
            }

            // Uppercasing with the invariant culture and removing every space make "db 10, dbx
            // 4.3" match exactly like "DB10,DBX4.3", so the pattern only ever sees uppercase
            // letters.
            var match = _regExpr.Match(input.ToUpper(CultureInfo.InvariantCulture).Replace(" ", string.Empty));

            if (!match.Success)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses,
                        input));
            }

            var memTypeGroup = match.Groups["mem_type"];
            var areaNoGroup = match.Groups["area_number"];
            var s7TypeGroup = match.Groups["s7type"];
            var numberGroup = match.Groups["number"];
            var bitGroup = match.Groups["bit"];
            var amountGroup = match.Groups["amount"];
            var isBitGroup = match.Groups["is_bit"];

            if (!memTypeGroup.Success)
            {
                throw new ArgumentException(Resources.MonS7DataAddressParser_NotSpecifiedAddressType);
            }

            MonS7MemoryType memoryType;

            // Letters the pattern accepts but that are not members of MonS7MemoryType are rejected
            // here as a syntax error.
            if (!Enum.TryParse(memTypeGroup.ToString(), out memoryType))
            {
                throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
            }

            // The concrete prototype is created before any field is set, so each later step writes
            // onto the right subclass.
            var addressType = GetS7AddressType(memoryType, settings);

            // For "DB10,DBX4.3" the digits 10 become DbNumber. For I, Q and M, digits directly
            // after the letter go to StartAddress, and a later number group replaces them. Digits
            // above 65535 fail the ushort parse, so "DB70000" is rejected as an invalid DB number.
            if (areaNoGroup.Success)
            {
                ushort dbNumber;
                if (!ushort.TryParse(areaNoGroup.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out dbNumber))
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InvalidDBNumber);
                }

                if (addressType is MonS7DataBlockAddressPrototype dataBlockAddressPrototype)
                {
                    dataBlockAddressPrototype.DbNumber = dbNumber;
                }
                else
                {
                    addressType.StartAddress = dbNumber;
                }
            }

            // A type part is required. "M5" matches the pattern, with 5 as the area number and no
            // type, but is rejected here.
            if (s7TypeGroup.Success)
            {
                var s7TypeString = s7TypeGroup.ToString();

                MonS7DataTypeAliases s7Type;

                if (!Enum.TryParse(s7TypeString, true, out s7Type))
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
                }

                // DBX is allowed only inside a data block, so "MDBX4.3" fails even though it
                // matches the pattern.
                if (memoryType != MonS7MemoryType.DB &&
                    s7Type == MonS7DataTypeAliases.Dbx)
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
                }

                addressType.DataType = MonS7StringDataTypeMapper.ThrowOrGetDataTypeFrom(s7TypeString);
            }
            else
                throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);

            // When present, this start address overrides any value taken from the area number.
            if (numberGroup.Success)
            {
                ushort startAddress;
                if (!ushort.TryParse(numberGroup.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture,
                    out startAddress))
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InvalidStartAddress);
                }

                addressType.StartAddress = startAddress;
            }

            // A dot after the start address forces Boolean whatever type letter came before it.
            // For "DBX4.3" the result is Boolean, bit 3.
            if (isBitGroup.Success)
            {
                addressType.DataType = Core.DataTypes.MonDataType.Boolean;
            }

            if (bitGroup.Success)
            {
                ushort bit;
                if (!ushort.TryParse(bitGroup.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out bit))
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
                }

                addressType.BitIndex = bit;
            }

            // For "DB1,REAL0[10]" the REAL type is switched to its array form and NumberOfElements
            // becomes 10.
            if (amountGroup.Success)
            {
                ushort amount;
                if (!ushort.TryParse(amountGroup.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
                {
                    throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
                }

                addressType.DataType = MonS7StringDataTypeMapper.GetArrayDataType(addressType.DataType);
                addressType.NumberOfElements = amount;
            }

            // A bit and an element count together are rejected only after both have been parsed,
            // and the exception discards the prototype.
            if (bitGroup.Success && amountGroup.Success)
            {
                throw new ArgumentException(Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
            }

            return addressType;
        }

        /// <summary>
        /// Maps each handled memory type to its own prototype class. Any other enum member raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static MonS7DataAddressPrototype GetS7AddressType(MonS7MemoryType memoryType, MonPrototypeSettings settings)
        {
            switch (memoryType)
            {
                case MonS7MemoryType.I:
                    return new MonS7InputAddressPrototype(settings);

                case MonS7MemoryType.Q:
                    return new MonS7OutputAddressPrototype(settings);

                case MonS7MemoryType.M:
                    return new MonS7MerkerAddressPrototype(settings);

                case MonS7MemoryType.DB:
                    return new MonS7DataBlockAddressPrototype(settings);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Every memory-type alternative is anchored with ^, and the pattern ends with $, so no
        /// text may trail the address. Trace for "DB10,DBX4.3": mem_type DB, area_number 10, the
        /// comma is skipped, s7type DBX, number 4, is_bit ".", bit 3.
        /// </summary>
        internal readonly Regex _regExpr = new Regex(
            "(?<mem_type>(^I|^E|^Q|^A|^M|^F|^DB))(?<area_number>\\d+)?,? ?(?<s7type>(B|BYTE|DW|DWORD|DI|DINT|I|INT|REAL|CHAR|W|WORD|X|DBX|DT))?(?<number>\\d+)?(?<is_bit>[\\.])?(?<bit>\\d+)? ?\\[?(?<amount>\\d+)?\\]?$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
