using System;
using System.Text;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The text form of the addresses of database connectors, as
    /// <see cref="MonConnectorTagDataAddressParser{TPrototype,TTuple}"/> reads it: the tag set in
    /// braces, the field after a dot and the data type after '@', for example
    /// {tsid='pump1', line=3}.v@Double. Text values are quoted, numbers are not.
    /// </summary>
    public static class MonDatabaseConnectorUtils
    {
        public const char TAG_SET_START = '{';
        public const char TAG_SET_END = '}';
        public const char TAG_SEPARATOR = ',';
        public const char TAG_VALUE_SEPARATOR = '=';
        public const char TEXT_QUOTE = '\'';
        public const char FIELD_SEPARATOR = '.';

        public static string GetDisplayText(IMonCommonDatabaseConnectorAddress address)
        {
            if (address == null) throw new ArgumentNullException(nameof(address));

            var sb = new StringBuilder();
            sb.Append(TAG_SET_START);
            var first = true;
            foreach (var tuple in address.GetTagAddressTuple())
            {
                if (!first)
                {
                    sb.Append(TAG_SEPARATOR);
                    sb.Append(' ');
                }
                first = false;

                sb.Append(tuple.TagKey);
                sb.Append(TAG_VALUE_SEPARATOR);
                if (tuple.TupleType == MonDatabaseConnectorTupleDataType.Number)
                {
                    sb.Append(tuple.TagValue);
                }
                else
                {
                    sb.Append(TEXT_QUOTE);
                    sb.Append(tuple.TagValue);
                    sb.Append(TEXT_QUOTE);
                }
            }
            sb.Append(TAG_SET_END);
            sb.Append(FIELD_SEPARATOR);
            sb.Append(address.FieldKey);

            if (address.DataType != null)
            {
                sb.Append(MonDataAddressParser<IMonDataAddressPrototype>.DATA_TYPE_SEPARATOR);
                sb.Append(address.DataType.Name);
            }

            return sb.ToString();
        }
    }
}
