/*
 * Holds an uninterpreted value for an address together with its data type, status, UTC timestamp
 * and error, and turns it into a final state through an optional converter. Instances come only
 * from the static factories. CreateFromBytes and CreateFromValue do not throw on conversion
 * failure; instead they store the type's default value with status BadTypeMismatch and the caught
 * exception. ToFinalState keeps the raw value beside the converted one.
 */
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.License.Properties;
using System;
using System.Text;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
	/// <summary>
	/// Сырое состояние значения с временной меткой
	/// </summary>
	public class MonRawValueState
    {
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="dataType">Тип данных</param>
		/// <param name="value">Значение</param>
		/// <param name="status">Статус</param>
		/// <param name="utcTime">Временная метка</param>
		/// <param name="error">Ошибка</param>
		private MonRawValueState(MonDataType dataType, object value, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            DataType = dataType ?? throw new ArgumentNullException(nameof(dataType));
            // Every state carries a non-null value. A null here becomes a BadTypeMismatch state
            // when it comes from GetValue inside CreateFromBytes, but is thrown to the caller from
            // CreateWithoutAddress.
            Value = value ?? throw new ArgumentNullException(nameof(value));
            Status = status;
            UtcTime = utcTime;
            Error = error;
        }

		/// <summary>
		/// Создать из буфера
		/// </summary>
		/// <param name="dataType">Тип данных</param>
		/// <param name="bytes">Буфер</param>
		/// <param name="status">Статус</param>
		/// <param name="utcTime">Временная метка</param>
		/// <param name="error">Ошибка</param>
		/// <returns>Сырое значение</returns>
        public static MonRawValueState CreateFromBytes([NotNull] MonDataType dataType, byte[] bytes, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            try
            {
                // If GetValue throws or returns null, the catch replaces the caller's status and
                // error with BadTypeMismatch and the caught exception, and stores the type's
                // default value.
                var convertedValue = dataType.GetValue(bytes);
                return new MonRawValueState(dataType, convertedValue, status, utcTime, error);
            }
            catch (Exception ex)
            {
                return new MonRawValueState(dataType, dataType.GetDefaultValue(), MonRuntimeValueStatus.BadTypeMismatch, utcTime, ex);
            }
        }

		/// <summary>
		/// Создать из значения
		/// </summary>
		/// <param name="dataType">Тип данных</param>
		/// <param name="value">Значение</param>
		/// <param name="status">Статус</param>
		/// <param name="utcTime">Временная метка</param>
		/// <param name="error">Ошибка</param>
		/// <returns>Состояние значения</returns>
		public static MonRawValueState CreateFromValue([NotNull] MonDataType dataType, object value, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            try
            {
                // Round-trips the value through the type's byte encoding, so the stored Value is
                // what GetValue decodes rather than the object passed in.
                var bytes = dataType.GetBytes(value);

                return CreateFromBytes(dataType, bytes, status, utcTime, error);
            }
            catch (Exception ex)
            {
                // Reached only when GetBytes throws, since CreateFromBytes handles its own
                // failures.
                return new MonRawValueState(dataType, dataType.GetDefaultValue(), MonRuntimeValueStatus.BadTypeMismatch, utcTime, ex);
            }
        }


        /// <summary>
        /// Used for reads that produced no data, such as a failed block read. Status, time and
        /// error are kept as given, and Value is the type's default.
        /// </summary>
        public static MonRawValueState CreateWithoutValue([NotNull] MonDataType dataType, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            return new MonRawValueState(dataType, dataType.GetDefaultValue(), status, utcTime, error);
        }

        /// <summary>
        /// Stores the value as given, with no byte round-trip and no try block, so a null value
        /// throws ArgumentNullException to the caller.
        /// </summary>
        public static MonRawValueState CreateWithoutAddress([NotNull] MonDataType dataType, object value, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            return new MonRawValueState(dataType, value, status, utcTime, error);
        }

		/// <summary>
		/// Интерпретировать сырое состояние как итоговое
		/// </summary>
		/// <param name="converter">Конвертер</param>
		/// <returns>Итоговое состояние значения</returns>
		public MonFinalValueState ToFinalState(IMonRuntimeValueConverter converter)
        {
            var initialValue = this.Value;
            var convertedValue = (object)null;
            var status = this.Status;
            var error = this.Error;
            var time = this.UtcTime;

            var clearTagValueOnError = false;

            if (converter != null)
            {
                try
                {
                    convertedValue = converter.Convert(initialValue);
                }
                catch (InvalidCastException ex)
                {
                    // Both converter failures replace the raw status and error: an
                    // InvalidCastException maps to BadTypeMismatch, and any other exception maps
                    // to Bad.
                    error = ex;
                    clearTagValueOnError = true;
                    status = MonRuntimeValueStatus.BadTypeMismatch;
                }
                catch (Exception ex)
                {
                    error = ex;
                    clearTagValueOnError = true;
                    status = MonRuntimeValueStatus.Bad;
                }
            }
            else
            {
                // Without a converter, the final value is the raw value itself, and status and
                // error pass through unchanged.
                convertedValue = initialValue;
            }

            if (clearTagValueOnError)
            {
                // On failure the converted value becomes the data type's default, while
                // initialValue still holds the raw value, so the final state shows both.
                convertedValue = this.DataType.GetDefaultValue();
            }

            return new MonFinalValueState(initialValue, convertedValue, status, time, error);
        }

        /// <summary>
        /// Тип данных
        /// </summary>
        [NotNull]
        public MonDataType DataType { get; private set; }

        /// <summary>
        /// Значение
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Статус
        /// </summary>
        public MonRuntimeValueStatus Status { get; private set; }

        /// <summary>
        /// Ошибка
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Временная метка
        /// </summary>
        public DateTime UtcTime { get; private set; }
    }
}
