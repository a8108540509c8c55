using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Properties;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// Reads the text form of a database connector address (see
    /// <see cref="MonDatabaseConnectorUtils.GetDisplayText"/>): a quoted value makes a text tuple, a
    /// bare one a number tuple; without '@' the data type is Double.
    /// </summary>
    public abstract class MonConnectorTagDataAddressParser<TPrototype, TTuple> : MonDataAddressParser<TPrototype>
        where TPrototype : IMonDataAddressPrototype
        where TTuple : IMonDatabaseConnectorTagAddressTuplePrototype
    {
        protected abstract TPrototype CreatePrototype(MonPrototypeSettings settings, TTuple[] tuples, MonDataType dataType, string fieldKey);

        protected abstract TTuple CreateTuple(MonPrototypeSettings settings, string tagKey, string tagValue, MonDatabaseConnectorTupleDataType tupleType);

        public override TPrototype Parse(string input, MonPrototypeSettings settings)
        {
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));

            var text = input.Trim();
            if (text[0] != MonDatabaseConnectorUtils.TAG_SET_START)
                throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));

            // Tag values may hold commas but no quotes or braces, so the first closing brace that
            // is not inside quotes ends the tag set.
            var tuples = new List<TTuple>();
            var i = 1;
            while (true)
            {
                SkipSpaces(text, ref i);
                if (i >= text.Length)
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                if (text[i] == MonDatabaseConnectorUtils.TAG_SET_END && tuples.Count == 0)
                    break;

                var keyEnd = text.IndexOf(MonDatabaseConnectorUtils.TAG_VALUE_SEPARATOR, i);
                if (keyEnd < 0)
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                var tagKey = text.Substring(i, keyEnd - i).Trim();
                i = keyEnd + 1;
                SkipSpaces(text, ref i);
                if (tagKey.Length == 0 || i >= text.Length)
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));

                string tagValue;
                MonDatabaseConnectorTupleDataType tupleType;
                if (text[i] == MonDatabaseConnectorUtils.TEXT_QUOTE)
                {
                    var valueEnd = text.IndexOf(MonDatabaseConnectorUtils.TEXT_QUOTE, i + 1);
                    if (valueEnd < 0)
                        throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                    tagValue = text.Substring(i + 1, valueEnd - i - 1);
                    tupleType = MonDatabaseConnectorTupleDataType.String;
                    i = valueEnd + 1;
                }
                else
                {
                    var valueEnd = text.IndexOfAny(new[] { MonDatabaseConnectorUtils.TAG_SEPARATOR, MonDatabaseConnectorUtils.TAG_SET_END }, i);
                    if (valueEnd < 0)
                        throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                    tagValue = text.Substring(i, valueEnd - i).Trim();
                    tupleType = MonDatabaseConnectorTupleDataType.Number;
                    i = valueEnd;
                }

                tuples.Add(CreateTuple(settings, tagKey, tagValue, tupleType));

                SkipSpaces(text, ref i);
                if (i >= text.Length)
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                if (text[i] == MonDatabaseConnectorUtils.TAG_SET_END)
                    break;
                if (text[i] != MonDatabaseConnectorUtils.TAG_SEPARATOR)
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
                i++;
            }

            // After the tag set: .field, then an optional @type.
            i++;
            if (i >= text.Length || text[i] != MonDatabaseConnectorUtils.FIELD_SEPARATOR)
                throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));
            var rest = text.Substring(i + 1);

            MonDataType dataType = MonDataType.Double;
            var typeSeparator = rest.LastIndexOf(DATA_TYPE_SEPARATOR);
            if (typeSeparator >= 0)
            {
                var typeName = rest.Substring(typeSeparator + 1).Trim();
                if (!MonDataType.DataTypes.TryGetValue(typeName, out dataType))
                    throw new ArgumentException(Resources.DbConnector_WrongAddressFormatDataType, nameof(input));
                rest = rest.Substring(0, typeSeparator);
            }

            var fieldKey = rest.Trim();
            if (fieldKey.Length == 0)
                throw new ArgumentException(Resources.DbConnector_WrongAddressFormat, nameof(input));

            return CreatePrototype(settings, tuples.ToArray(), dataType, fieldKey);
        }

        private static void SkipSpaces(string text, ref int i)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i]))
                i++;
        }
    }
}
