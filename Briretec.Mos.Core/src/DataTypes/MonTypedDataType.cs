using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes
{
    /// <summary>
    /// типизированный базовый класс
    /// </summary>
    public abstract class MonTypedDataType<TScalar> : MonDataType
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected MonTypedDataType(string name, short order) : base(name, order)
        {
        }

        protected sealed override Array GetTypedArray(int length)
        {
            // Only array types may build typed arrays.
            if (!IsArray)
            {
                throw new NotSupportedException();
            }

            if (length == 0)
            {
                // A zero length reuses the shared empty array instead of allocating.
                return Array.Empty<TScalar>();
            }

            return new TScalar[length];
        }

        /// <summary>
        /// метод умной конвертации значения в скалярное значение
        /// </summary>
        public sealed override object ConvertScalarValueFrom(object value, bool strict)
        {
            return strict ? StrictConvertScalarValue(value) : SmoothConvertScalarValue(value);
        }

        /// <summary>
        /// строгое конвертирование значения в скалярное значение
        /// </summary>
        protected abstract TScalar StrictConvertScalarValue(object value);

        /// <summary>
        /// мягкое конвертирование значения в скалярное значение
        /// </summary>
        protected abstract TScalar SmoothConvertScalarValue(object value);

        public sealed override object GetDefaultValue()
        {
            // Array types default to an empty array, not null.
            return IsArray ? GetTypedArray(0) : GetDefaultSingleValue();
        }

        protected virtual TScalar GetDefaultScalarValueCore()
        {
            return default!;
        }

        public sealed override object GetDefaultSingleValue()
        {
            return GetDefaultScalarValueCore();
        }

        /// <summary>
        /// общий метод чтения массива из reader
        /// </summary>
        protected virtual IEnumerable<TScalar> GetArrayValueFromReaderCore(DbDataReader reader, int ordinal) => reader.GetFieldValue<TScalar[]>(ordinal);

        /// <summary>
        /// общий метод чтения скаляра из reader
        /// </summary>
        protected abstract TScalar GetScalarValueFromReaderCore(DbDataReader reader, int ordinal);

        public sealed override object GetValueFromReader(DbDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                // A database null gives null even for scalar types.
                return null!;
            }

            return IsArray ? GetArrayValueFromReaderCore(reader, ordinal) : GetScalarValueFromReaderCore(reader, ordinal);
        }

        protected bool TryParseTypedScalar(string input, out TScalar result)
        {
            if (TryParseTypedScalarImpl(input, out result))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// попытка распарсить тип из строки
        /// </summary>
        protected abstract bool TryParseTypedScalarImpl(string input, out TScalar result);

        /// <summary>
        /// типизированное максимальное значение, если есть - иначе исключение
        /// используется только в Minimum и Maximum для обработки сложных измерений
        /// </summary>
        protected abstract TScalar TypedMaximum { get; }

        /// <summary>
        /// типизированное минимальное значение, если есть - иначе исключение
        /// используется только в Minimum и Maximum для обработки сложных измерений
        /// </summary>
        protected abstract TScalar TypedMinimum { get; }

        /// <summary>
        /// The ! only silences the nullable warning; types without limits throw from TypedMaximum
        /// and TypedMinimum.
        /// </summary>
        public sealed override IComparable Maximum => (IComparable)(TypedMaximum!);

        public sealed override IComparable Minimum => (IComparable)(TypedMinimum!);
    }
}
