/*
 * Turns IEC 60870-5-104 address strings into typed monitor or control address prototypes, and
 * supplies the limits, display formatting and ASDU compatibility checks for such addresses. Parse
 * normalises the text and matches it against one regex that has a monitor alternative and a
 * control alternative. It then picks a prototype class from the ASDU type and property, and fills
 * in the IOA, read mode, option, sub-option and timestamp flag. The utility class works the other
 * way: GetDisplayText renders an address back into the same dotted form, and the ThrowIf methods
 * reject ASDU types, options or sub-options that a given kind of address cannot carry.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.Properties;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    /// <summary>Парсер для адресов, предназначенных для работы с IEC 60870-5-104 (IOA).</summary>
    /// <remarks>
    ///     <p><b>Примеры написания адресов чтения/записи для протокола IEC 60870-5-104:</b></p>
    ///     <p>1.1. (M_SP|M_DP|M_ST|M_BO|M_ME_NV|M_ME_SV|M_ME_FV|M_IT).[1-16777215].VALUE,read=[N]</p>
    ///     <p>1.2. (M_SP|M_DP|M_ST|M_BO|M_ME_NV|M_ME_SV|M_ME_FV|M_IT).[1-16777215].QUALITY,read=[N]</p>
    ///     <p>1.3. (M_SP|M_DP|M_ST|M_BO|M_ME_NV|M_ME_SV|M_ME_FV|M_IT).[1-16777215].TIMESTAMP,read=[N]</p>
    ///     <p>1.4. (M_SP|M_DP|M_ST|M_BO|M_ME_NV|M_ME_SV|M_ME_FV|M_IT).[1-16777215].COT,read=[N]</p>
    ///     <p>1.5. M_IT.[1-16777215].SQ</p>
    ///     <p>2.1. (C_SC|C_DC|C_RC).[1-16777215].(SELECT|DESELECT|EXECUTE).(SHORTPULSE|LONGPULSE|PERSISTENT).(TIMESTAMP)</p> 
    ///     <p>2.2. (C_SE_NV|C_SE_SV|C_SE_FV).[1-16777215].(SELECT|DESELECT|EXECUTE)</p>
    /// </remarks>
    public class MonIEC60870DataAddressParser : MonDataAddressParser<IMonIOADataAddressPrototype>
    {
        /// <summary>
        /// Two alternatives, each anchored with ^ and $. A monitor address is ASDU.IOA.PROPERTY
        /// with an optional ',read=N' suffix. A control address is ASDU.IOA followed by optional
        /// option, sub-option and TIMESTAMP segments, in that fixed order. The IOA is any run of
        /// digits. For example, 'M_ME_FV.200.VALUE,read=1' fills asdu, m_ioa, m_property and
        /// m_readindex, while 'C_SC.7.EXECUTE.SHORTPULSE' fills c_asdu, c_ioa, c_property and
        /// c_subproperty.
        /// </summary>
        internal readonly Regex regExpr = new Regex("(?<monitor>(^(?<asdu>(M_SP|M_DP|M_ST|M_BO|M_ME_NV|M_ME_SV|M_ME_FV|M_IT))[.](?<m_ioa>\\d+)[.](?<m_property>(COT|TIMESTAMP|QUALITY|VALUE|Transient|SQ)))(?<m_read>([,]read=(?<m_readindex>\\d+)))?)$"
            + "|((?<control>^(?<c_asdu>(C_SC|C_DC|C_RC|C_SE_NV|C_SE_SV|C_SE_FV|C_BO)))[.](?<c_ioa>\\d+)([.](?<c_property>(SELECT|DESELECT|EXECUTE)))?([.](?<c_subproperty>(SHORTPULSE|LONGPULSE|PERSISTENT)))?([.](?<c_timestamp>(TIMESTAMP)))?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Парсит строку, возвращает типизированный IMonDataAddressPrototype.
        /// </summary>
        /// <param name="input">Строка адреса.</param>
        /// <param name="settings">Настройки для создаваемых прототипов компонентов адресов</param>
        /// <returns><see cref="T:IMonIOADataAddressPrototype"/></returns>
        public override IMonIOADataAddressPrototype Parse(string input, MonPrototypeSettings settings)
        {
            // Null, empty and whitespace-only input is rejected up front, so the ToUpper call
            // below never sees null.
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException(Resources.DataAddressParser_InputStringCantBeEmpty);

            // Upper-casing and trimming let ' m_sp.5.value ' match the same way as 'M_SP.5.VALUE'.
            // The enum parses below also ignore case, so an enum member spelled Timestamp still
            // matches the upper-cased TIMESTAMP.
            Match match = this.regExpr.Match(input.ToUpper(CultureInfo.InvariantCulture).Trim());

            if (!match.Success)
            {
                throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));
            }

            // Monitor branch: any successful monitor match also carries asdu, m_ioa and
            // m_property, because the regex makes them mandatory.
            if (match.Groups["monitor"].Success && match.Groups["m_property"].Success)
            {
                MonMonitorASDUOption option;
                MonMonitorASDUType typeId;

                // The property text maps to MonMonitorASDUOption by name, so VALUE becomes Value
                // and TIMESTAMP becomes Timestamp.
                if (!Enum.TryParse<MonMonitorASDUOption>(match.Groups["m_property"].Value, true, out option))
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));

                if (!Enum.TryParse<MonMonitorASDUType>(match.Groups["asdu"].Value, true, out typeId))
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));

                IMonMonitorDataAddressPrototype ioaRes;

                // COT, Timestamp, Quality, SQ and Transient each get one prototype class whatever
                // the ASDU type; only Value looks at the ASDU type to choose a value width.
                switch (option)
                {
                    case MonMonitorASDUOption.COT:
                        ioaRes = new MonCOTMonitorAddressPrototype(settings, typeId);
                        break;
                    case MonMonitorASDUOption.Timestamp:
                        ioaRes = new MonTimestampMonitorAddressPrototype(settings, typeId);
                        break;
                    case MonMonitorASDUOption.Quality:
                        ioaRes = new MonQualityMonitorAddressPrototype(settings, typeId);
                        break;
                    case MonMonitorASDUOption.SQ:
                        ioaRes = new MonSQMonitorAddressPrototype(settings, typeId);
                        break;
                    case MonMonitorASDUOption.Transient:
                        ioaRes = new MonTransientMonitorAddressPrototype(settings, typeId);
                        break;
                    case MonMonitorASDUOption.Value:

                        // Value width per ASDU: M_SP is boolean; M_DP, M_ST and M_ME_SV are short;
                        // M_BO is a double word; M_ME_NV and M_ME_FV are float; M_IT is long.
                        // These pairings are the same ones ThrowIfPropertyNotSupported enforces
                        // for each value family.
                        switch (typeId)
                        {
                            case MonMonitorASDUType.M_SP:
                                ioaRes = new MonBooleanValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_DP:
                                ioaRes = new MonShortValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_ST:
                                ioaRes = new MonShortValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_BO:
                                ioaRes = new MonDWordValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_ME_NV:
                                ioaRes = new MonFloatValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_ME_FV:
                                ioaRes = new MonFloatValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_ME_SV:
                                ioaRes = new MonShortValueMonitorAddressPrototype(settings, typeId);
                                break;
                            case MonMonitorASDUType.M_IT:
                                ioaRes = new MonLongValueMonitorAddressPrototype(settings, typeId);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (match.Groups["m_ioa"].Success)
                {
                    uint ioa;
                    // m_ioa holds only digits, so TryParse fails only when the number exceeds
                    // uint.MaxValue, which throws here.
                    if (!uint.TryParse(match.Groups["m_ioa"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ioa))
                        throw new ArgumentException(Resources.MonS7DataAddressParser_InvalidStartAddress);

                    ioaRes.IOA = ioa;
                }
                else
                {
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));
                }

                if (match.Groups["m_read"].Success)
                {
                    int readIndex;
                    if (!int.TryParse(match.Groups["m_readindex"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out readIndex))
                        throw new ArgumentException(Resources.MonIEC60870DataAddressParser_IncorrectIndex);

                    // The read index is a position in the list Enum.GetValues returns, not a
                    // member name: read=0 selects the first MonIEC60870ReadMode and read=1 the
                    // second. An index at or past the member count makes ElementAt throw
                    // ArgumentOutOfRangeException. Without the suffix, ReadMode keeps whatever the
                    // prototype constructor set.
                    ioaRes.ReadMode = Enum.GetValues(typeof (MonIEC60870ReadMode)).OfType<MonIEC60870ReadMode>().ElementAt(readIndex);
                }
                return ioaRes;
            }

            // Control branch, reached only when the monitor alternative did not match.
            if (match.Groups["control"].Success && match.Groups["c_asdu"].Success)
            {
                MonControlASDUType asdu;
                MonControlASDUOption option;
                // The sub-option stays None when its segment is omitted; the && below runs
                // TryParse only when the group matched.
                MonControlASDUSubOption subOption = MonControlASDUSubOption.None;

                if(!Enum.TryParse<MonControlASDUType>(match.Groups["c_asdu"].Value, true, out asdu))
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));

                // c_property is optional in the regex, but an absent group has an empty Value,
                // which Enum.TryParse rejects. An address such as 'C_SC.7' therefore throws here,
                // so a control address needs SELECT, DESELECT or EXECUTE to parse.
                if (!Enum.TryParse<MonControlASDUOption>(match.Groups["c_property"].Value, true, out option))
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));

                if (match.Groups["c_subproperty"].Success 
                    && !Enum.TryParse<MonControlASDUSubOption>(match.Groups["c_subproperty"].Value, true, out subOption))
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));

                IMonControlDataAddressPrototype ioaRes;

                // The prototype class depends only on the ASDU: C_SC is boolean; C_DC, C_RC and
                // C_SE_SV are short; C_SE_NV and C_SE_FV are float; C_BO is a double word.
                switch (asdu)
                {
                    case MonControlASDUType.C_SC:
                        ioaRes = new MonBooleanControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_DC:
                        ioaRes = new MonShortControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_RC:
                        ioaRes = new MonShortControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_SE_NV:
                        ioaRes = new MonFloatControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_BO:
                        ioaRes = new MonDWordControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_SE_SV:
                        ioaRes = new MonShortControlAddressPrototype(settings, asdu);
                        break;
                    case MonControlASDUType.C_SE_FV:
                        ioaRes = new MonFloatControlAddressPrototype(settings, asdu);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Option and sub-option are copied as parsed; their compatibility with the ASDU is
                // not checked in this method.
                ioaRes.Option = option;
                ioaRes.SubOption = subOption;

                if (match.Groups["c_ioa"].Success)
                {
                    uint ioa;
                    if (!uint.TryParse(match.Groups["c_ioa"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ioa))
                        throw new ArgumentException(Resources.MonS7DataAddressParser_InvalidStartAddress);

                    ioaRes.IOA = ioa;
                }
                else
                {
                    throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));
                }

                // UseTimestamp is only ever set to true here; without the TIMESTAMP segment the
                // prototype keeps its own default.
                if(match.Groups["c_timestamp"].Success)
                {
                    ioaRes.UseTimestamp = true;
                }

                return ioaRes;
            }

            throw new ArgumentException(string.Format(Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, input));
        }
    }

    /// <summary>
    /// Shared constants and checks for IEC 60870 addresses. MAX_IOA, 0x00FFFFFF, is 16777215, the
    /// top of the range in the parser's examples, and MIN_IOA is 1.
    /// </summary>
    public static class MonIEC60870DataAddressUtils
    {
        public const uint MIN_IOA = 0x00000001;
        public const int MAX_ONE_OCTET_SIZE = 255;
        public const int MAX_TWO_OCTET_SIZE = 65535;
        public const uint MAX_IOA = 0x00FFFFFF;

        public const string PROPERTY_SEPARATOR = ".";
        public const string TIMESTAMP_PROPERTY_NAME = "Timestamp";
        public const string POSITIVE_COUNTER_ALIAS = "PC";
        public const string NEGATIVE_COUNTER_ALIAS = "NC";
        public const string COMMAND = "Command";

        /// <summary>
        /// A null address counts as valid; otherwise the IOA must fit in one octet, so 255 passes
        /// and 256 fails.
        /// </summary>
        public static bool IsValidOneOctetAddress(IMonIOADataAddressPrototype address)
        {
            if (address == null)
                return true;

            return address.IOA <= MonIEC60870DataAddressUtils.MAX_ONE_OCTET_SIZE;
        }

        /// <summary>
        /// Same null rule with a ceiling of 65535: an IOA of 65535 passes and 65536 fails.
        /// </summary>
        public static bool IsValidTwoOctetAddress(IMonIOADataAddressPrototype address)
        {
            if (address == null)
                return true;

            return address.IOA <= MonIEC60870DataAddressUtils.MAX_TWO_OCTET_SIZE;
        }

        /// <summary>
        /// Any address, null included, counts as valid for a three-octet field.
        /// </summary>
        public static bool IsValidThreeOctetAddress(IMonIOADataAddressPrototype address)
        {
            return true;
        }

        /// <summary>
        /// Формат вывода: {тип ASDU}.{IOA}.{свойство}[,Read={режим чтения}]
        /// </summary>
        public static string GetDisplayText(IMonCommonMonitorDataAddress address)
        {
            // ReadMode is written as its integer value, while the parser reads the number back as
            // a position in the enum's value list. The capital R in 'Read=' still parses, because
            // the parser upper-cases the text and ignores case. For ASDU M_SP, IOA 5, Option Value
            // and no read mode, the result is 'M_SP.5.Value'.
            if (address.ReadMode != MonIEC60870ReadMode.None)
            {
                return string.Format("{0}.{1}.{2},Read={3}", address.ASDUType, address.IOA, address.Option, (int)address.ReadMode);
            }

            return string.Format("{0}.{1}.{2}", address.ASDUType, address.IOA, address.Option);
        }

        /// <summary>
        /// The sub-option is appended only when it is not None, and '.Timestamp' only when
        /// UseTimestamp is set, so the segments appear in the same order as in the control regex.
        /// </summary>
        public static string GetDisplayText(IMonCommonControlDataAddress address)
        {
            string result = string.Format("{0}.{1}.{2}", address.ASDUType, address.IOA, address.Option);
            if (address.SubOption != MonControlASDUSubOption.None)
            {
                result += "." + address.SubOption.ToString();
            }

            if (address.UseTimestamp)
            {
                result += ".Timestamp";
            }

            return result;
        }

        /// <summary>
        /// Each check tests the owner against a runtime type or its prototype, and throws
        /// NotSupportedException when newValue lies outside that family's ASDU set; for example, a
        /// float value address given M_SP throws, and given M_ME_NV passes. Owners outside these
        /// families, such as COT, timestamp and quality addresses, pass every ASDU type through the
        /// family checks. The final check applies to every owner: an address whose ReadMode is
        /// Request cannot take M_IT.
        /// </summary>
        public static void ThrowIfPropertyNotSupported(IMonCommonMonitorDataAddress owner, MonMonitorASDUType newValue)
        {
            if (owner is MonFloatValueMonitorAddress || owner is MonFloatValueMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_ME_FV && newValue != MonMonitorASDUType.M_ME_NV)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            if (owner is MonBooleanValueMonitorAddress || owner is MonBooleanValueMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_SP)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            if (owner is MonShortValueMonitorAddress || owner is MonShortValueMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_DP && newValue != MonMonitorASDUType.M_ST && newValue != MonMonitorASDUType.M_ME_SV)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            if (owner is MonDWordValueMonitorAddress || owner is MonDWordValueMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_BO)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            // SQ addresses share the M_IT-only rule with long counter values, matching the
            // 'M_IT.[IOA].SQ' address form.
            if (owner is MonLongValueMonitorAddress || owner is MonSQMonitorAddress 
                || owner is MonLongValueMonitorAddressPrototype || owner is MonSQMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_IT)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            if (owner is MonTransientMonitorAddress || owner is MonTransientMonitorAddressPrototype)
            {
                if (newValue != MonMonitorASDUType.M_ST)
                    throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
            }

            if (owner.ReadMode == MonIEC60870ReadMode.Request && newValue == MonMonitorASDUType.M_IT)
            {
                throw new NotSupportedException(Resources.MonASDURequestedValidator_SQDataAddressDoesNotSupportRequested);
            }
        }

        public static void ThrowIfPropertyNotSupported(MonControlASDUType asdu, MonControlASDUOption option)
        {
            // C_BO (a bitstring command, which has no select step) accepts only the Execute option. Every other ASDU accepts any option here.
            if (asdu == MonControlASDUType.C_BO)
            {
                // For C_BO, Select, Deselect or any other option besides Execute throws, and the
                // message names both the ASDU and the option.
                if (option != MonControlASDUOption.Execute)
                    throw new NotSupportedException(string.Format(Resources.MonControlASDUProperty_DoesNotSupported, asdu, option));
            }
        }

        /// <summary>
        /// C_DC, C_RC and C_SC accept any sub-option, and every other ASDU accepts only None. For
        /// example, C_SE_NV with a pulse sub-option throws, while C_SE_NV with None and C_SC with
        /// any sub-option both pass.
        /// </summary>
        public static void ThrowIfSubPropertyNotSupported(MonControlASDUType asdu, 
            MonControlASDUSubOption subproperty)
        {
            if (asdu != MonControlASDUType.C_DC && asdu != MonControlASDUType.C_RC)
            {
                if(asdu!= MonControlASDUType.C_SC && subproperty != MonControlASDUSubOption.None)
                    throw new NotSupportedException(string.Format(Resources.CounterDoesNoSupportSubProperty, asdu, subproperty));
            }
        }
    }
}
