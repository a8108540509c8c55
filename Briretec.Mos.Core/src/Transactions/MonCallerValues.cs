using System;
using System.Globalization;
using Briretec.Mos.Core.Json;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Conversions of the values that caller infos keep: to the form stored in a descriptor, back
    /// to the type of the property or parameter they are applied to, and to text.
    /// </summary>
    internal static class MonCallerValues
    {
        /// <summary>
        /// Numbers and guids are wrapped with their type, since JSON alone does not keep it.
        /// </summary>
        public static object ToStored(object value)
        {
            if (value is IMonJsonValuePresenter)
                return value;

            return MonJvp<object>.CreatePresenter(value, out var presenter) ? presenter : value;
        }

        /// <summary>
        /// Converts an unwrapped value to the target type where JSON changed its type (an enum read
        /// as a number, an int read as a long).
        /// </summary>
        public static object ToType(object value, Type targetType)
        {
            if (value == null || value == Type.Missing || targetType.IsInstanceOfType(value))
                return value;

            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;

            if (type.IsEnum)
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value);

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            return value;
        }

        public static string ToText(object value)
        {
            if (value is IMonJsonValuePresenter presenter)
                value = presenter.GetUnknownValue();

            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
