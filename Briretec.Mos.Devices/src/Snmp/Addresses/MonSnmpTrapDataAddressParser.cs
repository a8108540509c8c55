/*
 * Parses a trap address of the form VERSION:OID[INDEX], optionally followed by @TYPE, into a
 * MonSnmpTrapDataAddressPrototype. The type suffix is split off and resolved first, falling back
 * to MonSnmpTrapDataAddress.DefaultDataType when it is absent. The rest is matched against
 * regExpr, whose named groups yield the version, the OID text and the variable index, and each
 * group is then converted separately. This form matches what MonSnmpUtils.GetDisplayText produces
 * for trap addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static System.StringComparison;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public class MonSnmpTrapDataAddressParser : MonDataAddressParser<MonSnmpTrapDataAddressPrototype>
    {
        public override MonSnmpTrapDataAddressPrototype Parse(string input, MonPrototypeSettings settings)
        {
            if (String.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(Properties.Resources.DataAddressParser_InputStringCantBeEmpty);
            }

            // The uppercasing here uses the current culture, and only trailing whitespace is
            // trimmed; spaces inside the address part are removed later, before the regex match.
            var splitedByTypeInput = input.ToUpper().TrimEnd().Split('@');

            // Input with more than one '@' is rejected.
            if (splitedByTypeInput.Length > 2)
                throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);

            MonDataType dataType = MonSnmpTrapDataAddress.DefaultDataType;

            if (splitedByTypeInput.Length == 2)
            {
                string typeToken = splitedByTypeInput[1];

                if (!MonDataType.DataTypes.ContainsKey(typeToken))
                {
                    throw new ArgumentException(String.Format(Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, typeToken));
                }

                dataType = MonDataType.DataTypes[typeToken];
            }

            // All spaces are removed, so "TRAPV1 : .1.3 [2]" still matches. The regex ignores
            // case, so the uppercased version text still matches the enum member names.
            Match m = regExpr.Match(splitedByTypeInput[0].ToUpper().Replace(" ", String.Empty));

            if (!m.Success)
                throw new ArgumentException(String.Format(Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));


            string version = m.Groups[VERSION].Value;
            string oid = m.Groups[OID].Value;
            // The regex makes the index group optional but requires the closing ']'. An address
            // like "TRAPV1:.1.3]" therefore matches with an empty index, which then fails
            // Int32.TryParse below.
            string variableIndex = m.Groups[VARIABLE_INDEX].Value;

            var oidSplit = oid.Split(OID_SEPARATOR);

            var oidList = new List<uint>();

            // Like the request parser, this skips only an empty first part produced by a leading
            // dot; every other part must parse as a uint.
            for (int i = 0; i < oidSplit.Length; i++)
            {
                var oidPart = oidSplit[i];

                //skip first empty string
                if (String.IsNullOrEmpty(oidPart) && i == 0)
                    continue;

                if (UInt32.TryParse(oidPart, out var result))
                {
                    oidList.Add(result);
                }
                else
                {
                    throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
                }
            }

            // The index can only contain digits here, but a digit string beyond Int32 range still
            // fails and throws.
            if (!Int32.TryParse(variableIndex, out var varId))
                throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);

        
            // The matched version text is uppercase, so the case-insensitive parse is what maps it
            // back to a MonSnmpTrapVersion member.
            if (!Enum.TryParse(version, true, out MonSnmpTrapVersion ver))
                throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);            


            return new MonSnmpTrapDataAddressPrototype(settings, oidList.ToArray(), ver, varId, dataType);
        }

        /// <summary>
        /// The version must start the string and be one of the two enum names, followed by ':'. The
        /// OID is an optional leading dot plus dot-separated digit runs, then an optional '[' and
        /// digits, and a required ']' at the end. The doubled braces are escapes in the
        /// interpolated string and produce the quantifier {0,}.
        /// </summary>
        internal readonly Regex regExpr = new Regex(@$"(?<{VERSION}>(^{MonSnmpTrapVersion.TrapV1}|^{MonSnmpTrapVersion.TrapV2})):(?<{OID}>(\.?([0-9]+)(\.([0-9]+)){{0,}}?))\[?(?<{VARIABLE_INDEX}>\d+)?\]$", RegexOptions.IgnoreCase);
        public const string VERSION = "VERSION";
        public const string OID = "OID";
        public const string VARIABLE_INDEX = "VARIABLE_INDEX";
        public const char OID_SEPARATOR = '.';
        public const bool IGNORECASE = true;
    }
}
