/*
 * Holds the boolean conversions shared by the boolean types. A value is stored as one byte, and
 * strict conversion is Convert.ToBoolean. Smooth conversion tries several readings before it falls
 * back to the default scalar value. The type has no limits, so the typed minimum and maximum
 * throw.
 */
using System;
using System.Data.Common;
using System.Globalization;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataTypes
{
    /// <summary>
    /// boolean
    /// </summary>
    public abstract class MonBooleanDataType : MonTypedDataType<bool>
    {
        /// <summary>
        /// constructor
        /// </summary>
        protected MonBooleanDataType(string name, short order) : base(name, order)
        {
        }

        protected override byte[] SingleValueToBytes(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var @bool = value is bool b ? b : Convert.ToBoolean(value);
            // BitConverter yields exactly one byte for a bool, which matches GetSingleSize.
            return BitConverter.GetBytes(@bool);
        }

        protected override object SingleValueFromBytes(byte[] bytes)
        {
            // Only the first byte is read, and any nonzero byte gives true.
            return BitConverter.ToBoolean(bytes, 0);
        }

        protected override bool StrictConvertScalarValue(object value)
        {
            return Convert.ToBoolean(value);
        }

        public override ushort GetSingleSize() => 1;

        public override bool HasLimits => false;

        protected override bool TypedMaximum => throw new NotSupportedException();

        protected override bool TypedMinimum => throw new NotSupportedException();

        protected override bool TryParseTypedScalarImpl(string input, out bool result)
        {
            // Blank input reports failure with the default, so smooth conversion goes on to its
            // other attempts.
            if (string.IsNullOrWhiteSpace(input))
            {
                result = GetDefaultScalarValueCore();
                return false;
            }

            return bool.TryParse(input, out result);
        }

        protected override bool SmoothConvertScalarValue(object value)
        {
            if (value == null)
            {
                return GetDefaultScalarValueCore();
            }

            if (MonMosUtils.IsNumeric(value))
            {
                try
                {
                    // Any nonzero number is true: 0.5 gives true and 0 gives false. A failed
                    // conversion gives the default.
                    return Convert.ToDouble(value) != 0.0D;
                }
                catch (Exception)
                {
                    return GetDefaultScalarValueCore();
                }
            }

            if (value is DateTime dateTime)
            {
                // Only DateTime.MinValue counts as false.
                return dateTime != System.DateTime.MinValue;
            }

            if (value is string str)
            {
                // Strings are tried in order: boolean text such as "True", then a number ("2"
                // gives true), then a date, then hex digits. Each hit recurses with the parsed
                // value.
                if (TryParseTypedScalar(str, out var boolValue))
                {
                    return boolValue;
                }

                if (double.TryParse(str, out var doubleValue))
                {
                    return SmoothConvertScalarValue(doubleValue);
                }

                if (System.DateTime.TryParse(str, out var result))
                {
                    return SmoothConvertScalarValue(result);
                }

                // Hex parsing uses the invariant culture, while the double and date attempts above
                // use the current one.
                if (ulong.TryParse(RemoveHexSpecifier(str), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hexValue))
                {
                    return SmoothConvertScalarValue(hexValue);
                }

                return GetDefaultScalarValueCore();
            }

            if (value is bool b)
            {
                return b;
            }

            return GetDefaultScalarValueCore();
        }

        public override bool IsNumberOrNumericArray => false;

        public override bool IsIntegerOrIntegerArray => false;
    }
}
