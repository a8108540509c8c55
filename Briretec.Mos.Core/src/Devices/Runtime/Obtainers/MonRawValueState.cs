using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// необработанное состояние устройства, которое обещает на выходе отдать thead-safe значение CLR типа originType, нужного для работы конвертера
    /// </summary>
    public class MonRawValueState
    {
        /// <summary>
        /// конструктор приватный для обеспечения гарантии null == Error
        /// </summary>
        private MonRawValueState([CanBeNull] object value, MonRuntimeValueStatus originalStatus, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            // Only the kind is relabelled; the ticks are not converted, so a local time passed
            // here keeps its clock value and is read as UTC.
            if (utcTime.Kind != DateTimeKind.Utc)
            {
                utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            }

            Value = value;
            OriginalStatus = originalStatus;
            Status = status;
            UtcTime = utcTime;
            Error = error;
        }

        /// <summary>
        /// создать состояние из байтов
        /// </summary>
        public static MonRawValueState CreateFromBytes(MonDataType originType, byte[] bytes, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (originType == null)
            {
                throw new ArgumentNullException(nameof(originType));
            }

            object value; MonRuntimeValueStatus actualStatus; Exception actualError;
            // The device status is kept apart so a decoding failure can replace Status while
            // OriginalStatus still shows what the device reported.
            var originalStatus = status;
            try
            {
                // On success the caller's status and error pass through unchanged.
                value = originType.GetValue(bytes);
                actualStatus = status;
                actualError = error;
            }
            catch (OverflowException ex)
            {
                // The value falls back to the type default, so Value is never left unset after a
                // failed decode.
                value = originType.GetDefaultValue();
                actualStatus = MonValueStatus.BadNumericOverflow;
                actualError = ex;
            }
            catch (Exception ex)
            {
                value = originType.GetDefaultValue();
                actualStatus = MonValueStatus.BadTypeMismatch;
                actualError = ex;
            }

            return new MonRawValueState(value, originalStatus, actualStatus, utcTime, actualError) { DataType = originType };
        }

        /// <summary>
        /// target fallback state
        /// </summary>
        public static MonRawValueState Fallback(MonDataType dataType, MonRuntimeValueStatus status, DateTime utcTime, Exception error, bool keepActualValue)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException(nameof(dataType));
            }

            // Both statuses are the same because no device value was decoded to differ from.
            return new MonRawValueState(dataType.GetDefaultValue(), status, status, utcTime, error) { KeepActualValue = keepActualValue, DataType = dataType };
        }

        /// <summary>
        /// создать состояние из планового невалидированого объекта - пользоваться крайне осторожно
        /// он может вызвать:
        /// 1) ошибки валидации в MosRuntimeValue, если вернется слишком шокирующее значение, например слишком глубокий double с точки зрения CLR
        /// 2) ошибка отдачи числового массива приводит к краху лавиной всего MOS, не возможно отладить обычными способами
        /// </summary>
        public static MonRawValueState FromValue([NotNull] MonDataType originType, bool strict, object? value, MonRuntimeValueStatus status, DateTime utcTime, Exception? error = null)
        {
            if (originType == null)
            {
                throw new ArgumentNullException(nameof(originType));
            }

            object actualValue; MonRuntimeValueStatus actualStatus; Exception? actualError;
            var originalStatus = status;
            // A value whose runtime type already matches the origin CLR type skips conversion; a
            // null value always goes through conversion.
            if (originType.GetClrType() != value?.GetType())
            {
                // cast value
                try
                {
                    // strict chooses between the type's strict and smooth conversion; either may
                    // throw, which is mapped to a bad status below.
                    actualValue = originType.ConvertValueFrom(value, strict);
                    actualStatus = status;
                    actualError = error;
                }
                catch (OverflowException ex)
                {
                    actualValue = originType.GetDefaultValue();
                    actualStatus = MonValueStatus.BadNumericOverflow;
                    actualError = ex;
                }
                catch (Exception ex)
                {
                    actualValue = originType.GetDefaultValue();
                    actualStatus = MonValueStatus.BadTypeMismatch;
                    actualError = ex;
                }
            }
            else
            {
                // просто так репортим, независимо от значения
                actualValue = value;
                actualStatus = status;
                actualError = error;
            }

            return new MonRawValueState(actualValue, originalStatus, actualStatus, utcTime, actualError) { DataType = originType };
        }

        /// <summary>
        /// создать состояние по типу (используется для очистки)
        /// </summary>
        public static MonRawValueState FromType([NotNull] MonDataType originType, MonRuntimeValueStatus status, DateTime utcTime, Exception error = null)
        {
            // Uses the strict path with the type default, whose type normally matches and so
            // passes through unconverted.
            return FromValue(originType, true, originType.GetDefaultValue(), status, utcTime, error);
        }

        /// <summary>
        /// преобразование обратно в исходный origin тип - используется при записи устройство
        /// почти никогда не может вернуть невалидные данные, нужно только проверить статус.
        /// strict всегда действует только на интепретацию последнего сырого значения origin типа в выходящий clr object
        /// </summary>
        public static MonRawValueState ToOrigin([NotNull] MonDataType targetType, [NotNull] MonDataType originType, [CanBeNull] IMonRuntimeValueConverter converter, bool strict, object? value, MonRuntimeValueStatus status)
        {
            if (targetType == null)
            {
                throw new ArgumentNullException(nameof(targetType));
            }

            if (originType == null)
            {
                throw new ArgumentNullException(nameof(originType));
            }

            // The write state is stamped with the current UTC time, not a device time.
            var utcTime = DateTime.UtcNow;
            var actualStatus = status;
            // Every early failure returns this origin default, so a failed write never carries a
            // half-converted value.
            var defaultOriginValue = originType.GetDefaultValue();

            // Step one: bring the incoming value to the target CLR type unless it already has it.
            var isOriginCasted = targetType.GetClrType() == value?.GetType();
            if (!isOriginCasted)
            {
                var originResult = FromValue(targetType, strict, value, actualStatus, utcTime, null);
                if (!originResult.Status.IsGood())
                {
                    // The failure status becomes Status while the caller's status stays in
                    // OriginalStatus.
                    return new MonRawValueState(defaultOriginValue, originResult.OriginalStatus, originResult.Status, utcTime, originResult.Error);
                }
                value = originResult.Value;
                // OriginalStatus is carried forward so later steps report the caller's status, not
                // a converted one.
                actualStatus = originResult.OriginalStatus;
            }

            // если есть конвертер
            if (converter != null)
            {
                // convert data types from targetType to ConvertBack
                var converterTargetType = converter.GetDataType(targetType);
                // Step two: the value must match the type the converter works on before
                // ConvertBack is called.
                if (converterTargetType.GetClrType() != value?.GetType())
                {
                    var converterTargetResult = FromValue(converterTargetType, strict, value, actualStatus, utcTime, null);
                    if (!converterTargetResult.Status.IsGood())
                    {
                        return new MonRawValueState(defaultOriginValue, converterTargetResult.OriginalStatus, converterTargetResult.Status, utcTime, converterTargetResult.Error);
                    }
                    value = converterTargetResult.Value;
                    actualStatus = converterTargetResult.OriginalStatus;
                }

                // конвертируем value
                try
                {
                    value = converter.ConvertBack(value);
                }
                catch (InvalidCastException ex)
                {
                    return new MonRawValueState(defaultOriginValue, actualStatus, MonValueStatus.BadTypeMismatch, utcTime, ex);
                }
                catch (Exception ex)
                {
                    return new MonRawValueState(defaultOriginValue, actualStatus, MonValueStatus.Bad, utcTime, ex);
                }
            }

            // теперь преобразуем нормальное значение в origin
            var originFinalResult = FromValue(originType, strict, value, actualStatus, utcTime, null);
            return originFinalResult;
        }

        /// <summary>
        /// создать состояние статуса с null данными
        /// </summary>
        public static MonRawValueState Null(MonRuntimeValueStatus status, DateTime utcTime, Exception? error)
        {
            // Null value states are made only here and in Unknown; the other factories always
            // produce a value or a type default.
            return new MonRawValueState(null, status, status, utcTime, error);
        }

        /// <summary>
        /// создать состояние статуса с данными, которые не следует верифицировать (например при нарушении связи). можно привести к origin
        /// </summary>
        public static MonRawValueState Unknown(object? value, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            // The value is stored unchecked and may be null or of any type.
            return new MonRawValueState(value, status, status, utcTime, error);
        }

        /// <summary>
        /// Used when a read produced no data; the value is the type's default and the status tells
        /// why.
        /// </summary>
        public static MonRawValueState CreateWithoutValue([NotNull] MonDataType dataType, MonRuntimeValueStatus status, DateTime utcTime, Exception error = null, bool keepActualValue = false)
        {
            return Fallback(dataType, status, utcTime, error, keepActualValue);
        }

        /// <summary>
        /// Stores the value as given, without the bytes round trip.
        /// </summary>
        public static MonRawValueState CreateWithoutAddress([NotNull] MonDataType dataType, object value, MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException(nameof(dataType));
            }

            return new MonRawValueState(value, status, status, utcTime, error) { DataType = dataType };
        }

        /// <summary>
        /// Interprets the raw state as the final state of a tag: the value is passed through the
        /// converter, and a converter failure gives the default value of the data type with a bad
        /// status while the raw value is kept as the initial value.
        /// </summary>
        public Tags.Runtime.MonFinalValueState ToFinalState(IMonRuntimeValueConverter converter)
        {
            var initialValue = Value;
            object convertedValue;
            var status = Status;
            var error = Error;

            if (converter != null)
            {
                try
                {
                    convertedValue = converter.Convert(initialValue);
                }
                catch (InvalidCastException ex)
                {
                    error = ex;
                    status = MonValueStatus.BadTypeMismatch;
                    convertedValue = DataType?.GetDefaultValue();
                }
                catch (Exception ex)
                {
                    error = ex;
                    status = MonValueStatus.Bad;
                    convertedValue = DataType?.GetDefaultValue();
                }
            }
            else
            {
                convertedValue = initialValue;
            }

            return new Tags.Runtime.MonFinalValueState(initialValue, convertedValue, status, UtcTime, error);
        }

        /// <summary>
        /// The data type the value was made for; null for states made without one (Null, Unknown).
        /// </summary>
        [CanBeNull]
        public MonDataType DataType { get; private set; }

        /// <summary>
        /// flag - WriteOrigin/WriteTarget method should skip setting a new value when FormatException/OverflowException is occupated
        /// </summary>
        public bool KeepActualValue { get; set; }

        /// <summary>
        /// actual raw value
        /// </summary>
        [CanBeNull]
        public object Value { get; }

        /// <summary>
        /// actual original status os value by device
        /// </summary>
        public MonRuntimeValueStatus OriginalStatus { get; }

        /// <summary>
        /// actual status of value
        /// ЭТОТ СТАТУС НЕ СТАНОВИТСЯ СОСТОЯНИЕМ ТЭГОВ, ЭТО ПОГРАНИЧНОЕ СОСТОЯНИЕ
        /// </summary>
        public MonRuntimeValueStatus Status { get; }

        /// <summary>
        /// device data read error
        /// </summary>
        public Exception? Error { get; }

        /// <summary>
        /// Utc Time DataState
        /// </summary>
        public DateTime UtcTime { get; }
    }
}
