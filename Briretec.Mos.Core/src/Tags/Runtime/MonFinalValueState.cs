using System;

namespace Briretec.Mos.Core.Tags.Runtime
{
    /// <summary>
    /// The value a data source shows: the value it got (SourceValue), the value after conversion
    /// (ActualValue), the status given by the source (OriginalStatus) and the final one, with its
    /// time in UTC and the error when there was one. Instances never change.
    /// </summary>
    public sealed class MonFinalValueState
    {
        public MonFinalValueState(object sourceValue, object actualValue, DataSources.MonRuntimeValueStatus status,
            DateTime utcTime, Exception error)
            : this(sourceValue, actualValue, status, status, utcTime, error)
        {
        }

        private MonFinalValueState(object sourceValue, object actualValue, DataSources.MonRuntimeValueStatus originalStatus,
            DataSources.MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (utcTime.Kind != DateTimeKind.Utc)
            {
                utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            }

            SourceValue = sourceValue;
            ActualValue = actualValue;
            OriginalStatus = originalStatus;
            Status = status;
            UtcTime = utcTime;
            Error = error;
        }

        /// <summary>
        /// The same values with other statuses, the time and error kept.
        /// </summary>
        public static MonFinalValueState From(MonFinalValueState source, DataSources.MonRuntimeValueStatus originalStatus,
            DataSources.MonRuntimeValueStatus status)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            return new MonFinalValueState(source.SourceValue, source.ActualValue, originalStatus, status, source.UtcTime, source.Error);
        }

        /// <summary>
        /// The same values with other statuses, time and error.
        /// </summary>
        public static MonFinalValueState From(MonFinalValueState source, DataSources.MonRuntimeValueStatus originalStatus,
            DataSources.MonRuntimeValueStatus status, DateTime utcTime, Exception error)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            return new MonFinalValueState(source.SourceValue, source.ActualValue, originalStatus, status, utcTime, error);
        }

        /// <summary>
        /// The final value of a raw state: the converter applied to its value, and the result
        /// converted to the target type; a conversion that fails gives the type's default value
        /// with a bad status.
        /// </summary>
        public static MonFinalValueState FromOrigin(MonFinalizingOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            var final = options.Origin.ToFinalState(options.Converter);
            if (options.TargetType == null || final.ActualValue == null || options.TargetType.GetClrType() == final.ActualValue.GetType())
                return final;

            try
            {
                var actual = options.TargetType.ConvertValueFrom(final.ActualValue, options.Strict);
                return new MonFinalValueState(final.SourceValue, actual, final.OriginalStatus, final.Status, final.UtcTime, final.Error);
            }
            catch (Exception ex)
            {
                return new MonFinalValueState(final.SourceValue, options.TargetType.GetDefaultValue(), final.OriginalStatus,
                    DataSources.MonValueStatus.BadTypeMismatch, final.UtcTime, ex);
            }
        }

        public object SourceValue { get; }

        public object ActualValue { get; }

        public DataSources.MonRuntimeValueStatus OriginalStatus { get; }

        public DataSources.MonRuntimeValueStatus Status { get; }

        public DateTime UtcTime { get; }

        public Exception Error { get; }

        public override string ToString()
        {
            return $"{ActualValue} {Status} {UtcTime:O}";
        }
    }
}
