/*
 * Parses a connector address string of comma-separated key=value options, optionally followed by
 * "@" and a data type name, into an address prototype for one connector type. Parse splits off the
 * data type, reads every option into locals and rejects unknown keys. It then checks which address
 * kind was given and forbids mixing JSON and XML keys. Next it picks the data type, either
 * explicit or the default for that kind, and builds the prototype matching the connector and kind.
 * Finally it copies the collected values onto whichever prototype interfaces the result
 * implements. Get hands out one shared parser per connector type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Properties;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonConnectorAddressParser : MonDataAddressParser<IMonConnectorAddressPrototype>
    {
        public const char COMA_DELIMITER = ',';
        public const char QUOTE_SYMBOL = '"';
        public const char KEY_VALUE_DELIMITER = '=';

        public const string KEY_COLUMN_SET = "cs";
        public const string KEY_FIELD_OPTIONS = "v";
        public const string KEY_VARIABLE = "var";
        public const string KEY_QUALIFIER = "q";

        public const string KEY_XML_PATH = "xpath";
        public const string KEY_JSON_PATH = "jpath";

        public const string KEY_XML_VALUE_PATH = "xvalue";
        public const string KEY_JSON_VALUE_PATH = "jvalue";
        public const string KEY_XML_STATUS_PATH = "xstatus";
        public const string KEY_JSON_STATUS_PATH = "jstatus";
        public const string KEY_XML_TIMESTAMP_PATH = "xtime";
        public const string KEY_JSON_TIMESTAMP_PATH = "jtime";

        /// <summary>
        /// Fixed at construction; it decides which prototype family Parse creates.
        /// </summary>
        private readonly MonConnectorType _connectorType;

        public MonConnectorAddressParser(MonConnectorType connectorType)
        {
            _connectorType = connectorType;
        }

        public override IMonConnectorAddressPrototype Parse(string input, MonPrototypeSettings settings)
        {
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));

            string address;
            string dataType;

            var typeSeparatorIndex = input.LastIndexOf('@');

            if (typeSeparatorIndex != -1)
            {
                var lastQuoteIndex = input.LastIndexOf(QUOTE_SYMBOL);

                // An "@" counts as the type separator only after the last double quote, so one
                // inside a quoted value stays in the address. For var=x@T, address is "var=x" and
                // dataType is "T". With no quotes lastQuoteIndex is -1, so any "@" splits.
                if (typeSeparatorIndex > lastQuoteIndex)
                {
                    address = input.Substring(0, typeSeparatorIndex).Trim();
                    dataType = input[(typeSeparatorIndex + 1)..].Trim();
                }
                else
                {
                    address = input;
                    dataType = null;
                }
                // Split address string into 2 parts: 1. ESFs; 2. data type
            }
            else
            {
                address = input;
                dataType = null;
            }

            // Top-level values may be wrapped in double quotes and pairs are split on "=" and ",".
            var options = MonKeyValueParser.Parse(address, QUOTE_SYMBOL, KEY_VALUE_DELIMITER, COMA_DELIMITER);

            string fieldName = null;
            // Defaults used when the v option omits its cursor or row items: cursor First, row 0.
            var cursorMode = MonDataSetAddressCursorMode.First;
            var rowIndex = 0;
            var qualifier = MonConnectorAddressQualifier.Unspecified;
            MonColumnSet columnSet = null;
            string xPath = null;
            string xValuePath = null;
            string xStatusPath = null;
            string xTimestampPath = null;
            string ident = null;

            foreach (var (key, value) in options)
            {
                switch (key)
                {
                    case KEY_COLUMN_SET:
                        // The inner list is parsed with single quotes as its quote symbol, so it
                        // can sit inside a double-quoted outer value; each inner pair becomes one
                        // column of name and value.
                        columnSet = new MonColumnSet(MonKeyValueParser
                            .Parse(value.ToString(), '\'', KEY_VALUE_DELIMITER, COMA_DELIMITER)
                            .Select(x => new MonColumnInfo(x.Key, x.Value))
                            .ToArray()
                        );
                        break;

                    case KEY_FIELD_OPTIONS:
                    {
                        // The v value is positional: item 0 is the field name, item 1 the cursor
                        // mode (case-insensitive enum name), item 2 the row index. For v=temp,x,3
                        // the row index becomes 3; items after the third are ignored.
                        var i = 0;

                        foreach (var item in value.ToString().SplitEx(COMA_DELIMITER, true, true))
                        {
                            if (i == 0)
                                fieldName = item.ToString();
                            else if (i == 1)
                            {
                                if (!Enum.TryParse(item.ToString(), true, out cursorMode))
                                    throw new ArgumentException(
                                        Resources.DbConnector_WrongAddressFormatCursor, nameof(input));
                            }
                            else if (i == 2)
                            {
                                if (!int.TryParse(item.Span, out rowIndex))
                                    throw new ArgumentException(
                                        Resources.DbConnector_WrongAddressFormatIndex, nameof(input));
                            }

                            i++;
                        }

                        // Jumps to the next option; nothing follows the switch, so this acts like
                        // break.
                        continue;
                    }
                    case KEY_VARIABLE:
                    {
                        var i = 0;

                        // Only the first item becomes the variable ident; any further items are
                        // dropped.
                        foreach (var item in value.ToString().SplitEx(COMA_DELIMITER, true, true))
                        {
                            // ReSharper disable once ConvertIfStatementToSwitchStatement
                            if (i == 0) ident = item.ToString();

                            i++;
                        }

                        continue;
                    }
                    case KEY_QUALIFIER:
                        // The parse is case-insensitive; Enum.TryParse also accepts numeric
                        // strings, including undefined values.
                        if (!Enum.TryParse(value.ToString(), true, out MonConnectorAddressQualifier q))
                            throw new ArgumentException("Wrong address format. Invalid qualifier");

                        qualifier = q;
                        break;

                    // JSON and XML keys share the same locals; which kind applies is decided later
                    // from the keys present.
                    case KEY_JSON_PATH:
                    case KEY_XML_PATH:
                        xPath = value.ToString();
                        break;

                    case KEY_JSON_VALUE_PATH:
                    case KEY_XML_VALUE_PATH:
                        xValuePath = value.ToString();
                        break;

                    case KEY_JSON_STATUS_PATH:
                    case KEY_XML_STATUS_PATH:
                        xStatusPath = value.ToString();
                        break;

                    case KEY_JSON_TIMESTAMP_PATH:
                    case KEY_XML_TIMESTAMP_PATH:
                        xTimestampPath = value.ToString();
                        break;

                    // Any unrecognised key fails the whole parse.
                    default:
                        throw new ArgumentException("Input string was not in a correct format: Unknown key = " + key);
                }
            }


            // Verifiers:
            var matchers = new Dictionary<string, bool>
            {
                { KEY_FIELD_OPTIONS, options.ContainsKey(KEY_FIELD_OPTIONS) },
                { KEY_VARIABLE, options.ContainsKey(KEY_VARIABLE) },
                { KEY_JSON_PATH, options.ContainsKey(KEY_JSON_PATH) },
                { KEY_XML_PATH, options.ContainsKey(KEY_XML_PATH) }
            };

            var fieldOptions = matchers[KEY_FIELD_OPTIONS];
            var varExpression = matchers[KEY_VARIABLE];
            var jsonPath = matchers[KEY_JSON_PATH];
            var xmlPath = matchers[KEY_XML_PATH];

            // The value, status and timestamp keys also mark an address as JSON or XML. So xpath
            // together with jvalue is ambiguous even though only one path key is given.
            var jsonAddress = jsonPath || options.ContainsKey(KEY_JSON_VALUE_PATH) ||
                              options.ContainsKey(KEY_JSON_STATUS_PATH) || options.ContainsKey(KEY_JSON_TIMESTAMP_PATH);
            var xmlAddress = xmlPath || options.ContainsKey(KEY_XML_VALUE_PATH) ||
                             options.ContainsKey(KEY_XML_STATUS_PATH) || options.ContainsKey(KEY_XML_TIMESTAMP_PATH);

            // Throws when JSON and XML keys are mixed, and also depends on IsOnlyOne over the four
            // presence flags for v, var, jpath and xpath.
            if (!matchers.IsOnlyOne(p => p.Value) || jsonAddress && xmlAddress)
                throw new ArgumentException("Ambiguous input");

            MonDataType type;

            // An explicit type name must exist in MonDataType.DataTypes, otherwise the parse
            // fails.
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                if (!MonDataType.DataTypes.TryGetValue(dataType, out type))
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormatDataType, nameof(input));
            }
            else
            {
                // Default values from connector.

                if (fieldOptions || jsonPath || xmlPath)
                    type = MonAbstractSetAddress<MonPostgresColumnarAddressPrototype>.DefaultDataType;
                else if (varExpression)
                    type = MonVariableAddress<IMonVariableAddressPrototype>.DefaultDataType;
                else
                    throw new SomethingWentWrongException("Unreachable code");
            }

            IMonConnectorAddressPrototype prototype = null;

            switch (_connectorType)
            {
                case MonConnectorType.Postgres:
                    if (fieldOptions)
                        prototype = new MonPostgresColumnarAddressPrototype(null, settings, type);
                    else if (varExpression) prototype = new MonPostgresVariablePrototype(null, settings, type);

                    break;

                case MonConnectorType.Influx2X:
                    if (fieldOptions)
                        prototype = new MonInflux2XColumnarAddressPrototype(null, settings, type);
                    else if (varExpression) prototype = new MonInflux2XVariablePrototype(null, settings, type);

                    break;

                case MonConnectorType.Odbc:
                    if (fieldOptions)
                        prototype = new MonOdbcColumnarAddressPrototype(null, settings, type);
                    else if (varExpression) prototype = new MonOdbcVariablePrototype(null, settings, type);

                    break;

                case MonConnectorType.Rest:
                    // Path keys take priority for Rest: jpath selects the JSON prototype and xpath
                    // the XML one. Other connectors have no path prototype, so jpath or xpath
                    // there leaves prototype null and the parse throws below.
                    if (jsonPath || xmlPath)
                    {
                        IMonConnectorAddressPrototype p = !jsonPath
                            ? new MonXmlPathDataAddressPrototype(null, settings, type)
                            : new MonJsonPathDataAddressPrototype(null, settings, type);
                        prototype = p;
                    }
                    else if (fieldOptions)
                        prototype = new MonRestColumnarAddressPrototype(null, settings, type);
                    else if (varExpression)
                        prototype = new MonRestVariablePrototype(null, settings, type);

                    break;

                default: throw new ArgumentOutOfRangeException();
            }

            if (prototype is null)
                throw new ArgumentException("Input string was not in a correct format");

            // A prototype may implement several of these interfaces; it receives only the values
            // of the interfaces it implements, and the rest are dropped.
            if (prototype is IMonAbstractSetAddressPrototype absSetPrototype)
            {
                absSetPrototype.FieldName = fieldName;
                absSetPrototype.RowIndex = rowIndex;
                absSetPrototype.CursorMode = cursorMode;
            }

            if (prototype is IMonColumnarAddressPrototype columnarAddressPrototype)
                columnarAddressPrototype.ColumnSet = columnSet;

            if (prototype is IMonVariableAddressPrototype variableAddressPrototype)
                variableAddressPrototype.Ident = ident;

            if (prototype is IMonPathDataAddressPrototype pathDataAddressPrototype)
            {
                pathDataAddressPrototype.Path = xPath;
                pathDataAddressPrototype.ValuePath = xValuePath;
                pathDataAddressPrototype.StatusPath = xStatusPath;
                pathDataAddressPrototype.TimestampPath = xTimestampPath;
            }

            // Qualifier stays Unspecified when no q option was given.
            prototype.DataType = type;
            prototype.Qualifier = qualifier;

            return prototype;
        }

        /// <summary>
        /// Parse reads no state besides _connectorType, so one instance per connector type is
        /// reused for every call.
        /// </summary>
        private static readonly MonConnectorAddressParser Postgres =
            new MonConnectorAddressParser(MonConnectorType.Postgres);

        private static readonly MonConnectorAddressParser Influx2X =
            new MonConnectorAddressParser(MonConnectorType.Influx2X);

        private static readonly MonConnectorAddressParser Odbc = new MonConnectorAddressParser(MonConnectorType.Odbc);

        private static readonly MonConnectorAddressParser Rest = new MonConnectorAddressParser(MonConnectorType.Rest);

        /// <summary>
        /// An undefined connector type throws rather than falling back to a default parser.
        /// </summary>
        public static MonConnectorAddressParser Get(MonConnectorType connectorType)
        {
            return connectorType switch
            {
                MonConnectorType.Postgres => Postgres,
                MonConnectorType.Influx2X => Influx2X,
                MonConnectorType.Odbc => Odbc,
                MonConnectorType.Rest => Rest,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
