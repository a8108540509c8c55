// Plain in-process stand-in for the OPC UA stack: a one-dimensional index range ("3" or "2:5")
// applied to arrays and strings.
using System;
using System.Globalization;

namespace Opc.Ua
{
    public struct NumericRange
    {
        public static readonly NumericRange Empty = new NumericRange(-1, -1);

        public NumericRange(int begin, int end)
        {
            Begin = begin;
            End = end;
        }

        public int Begin { get; }

        public int End { get; }

        public bool IsNull => Begin < 0;

        /// <summary>Parses "index" or "begin:end"; null or empty text gives <see cref="Empty"/>.</summary>
        public static NumericRange Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Empty;
            }

            var parts = text.Split(':');

            if (parts.Length > 2 ||
                !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var begin))
            {
                throw new ServiceResultException(StatusCodes.BadIndexRangeInvalid);
            }

            var end = -1;

            if (parts.Length == 2 &&
                (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out end) || end <= begin))
            {
                throw new ServiceResultException(StatusCodes.BadIndexRangeInvalid);
            }

            return new NumericRange(begin, end);
        }

        /// <summary>Replaces an array or string value by its sub-range.</summary>
        public StatusCode ApplyRange(ref object value)
        {
            if (IsNull || value == null)
            {
                return StatusCodes.Good;
            }

            var last = End < 0 ? Begin : End;

            if (value is string text)
            {
                if (Begin >= text.Length)
                {
                    value = null;
                    return StatusCodes.BadIndexRangeNoData;
                }

                value = text.Substring(Begin, Math.Min(last, text.Length - 1) - Begin + 1);
                return StatusCodes.Good;
            }

            if (value is Array array && array.Rank == 1)
            {
                if (Begin >= array.Length)
                {
                    value = null;
                    return StatusCodes.BadIndexRangeNoData;
                }

                var count = Math.Min(last, array.Length - 1) - Begin + 1;
                var result = Array.CreateInstance(array.GetType().GetElementType(), count);
                Array.Copy(array, Begin, result, 0, count);
                value = result;
                return StatusCodes.Good;
            }

            return StatusCodes.BadIndexRangeInvalid;
        }

        public override string ToString() =>
            IsNull ? string.Empty : End < 0 ? Begin.ToString(CultureInfo.InvariantCulture) : Begin + ":" + End;
    }
}
