/*
 * Converts DateTime parameter values into the forms each connector expects, choosing a converter
 * from the connector type and either an address qualifier or the cycle prototype's timestamp
 * options. ValueToParameter converts against UTC. TimestampToParameter converts against the zone
 * from the owner's IMonTimeZoneService. Both hand the chosen converter to GenericConvertTo. That
 * method accepts a single DateTime or a sequence of them and returns any other input unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using MoreLinq;
using NodaTime;
using NodaTime.Text;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonParameterConverterService<TDevice> : MonCycleService<TDevice>, IMonParameterConverterService
        where TDevice : IMonAbstractRequesterPrototype
    {
        public MonParameterConverterService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Shifts a UTC instant to wall-clock time in the target zone and marks it Local, so it is
        /// written as a timestamp without zone.
        /// </summary>
        private DateTime PostgresConvertToWithoutTimeZone(TimeZoneInfo toTimeZone, DateTime input)
            => DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(input, toTimeZone), DateTimeKind.Local);

        /// <summary>
        /// Produces the same shifted wall-clock value as the method above, but marks it Utc, so a
        /// driver treats it as a zone-aware timestamp.
        /// </summary>
        private DateTime PostgresConvertToTimeZonedTimestamp(TimeZoneInfo toTimeZone, DateTime input)
            => DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(input, toTimeZone), DateTimeKind.Utc);

        /// <summary>
        /// Converts to the local wall time in the target zone before taking the OLE Automation day
        /// count, so the fractional part follows that zone's clock; noon local gives a fraction of
        /// .5.
        /// </summary>
        private double ConvertToOleAutomation(TimeZoneInfo toTimeZone, DateTime input)
            => TimeZoneInfo.ConvertTimeFromUtc(input, toTimeZone).ToOADate();

        /// <summary>
        /// The zone argument is not read here; the offset comes from the DateTime's Kind as
        /// DateTimeOffset interprets it.
        /// </summary>
        private long ConvertToSeconds(TimeZoneInfo toTimeZone, DateTime input)
            => new DateTimeOffset(input).ToUnixTimeSeconds();

        private long ConvertToMilliseconds(TimeZoneInfo toTimeZone, DateTime input)
            => new DateTimeOffset(input).ToUnixTimeMilliseconds();

        /// <summary>
        /// The input is taken as UTC (zero offset) and re-expressed in the target zone; 12:00 UTC
        /// in a +03:00 zone formats as 15:00:00+03:00.
        /// </summary>
        private string ConvertToRfc3339(TimeZoneInfo toTimeZone, DateTime input)
            => OffsetDateTimePattern.Rfc3339.Format(
                OffsetDateTime.FromDateTimeOffset(
                    TimeZoneInfo.ConvertTime(new DateTimeOffset(input, TimeSpan.Zero), toTimeZone)));

        private object GenericConvertTo<T>(TimeZoneInfo timeZone, object input, Func<TimeZoneInfo, DateTime, T> convertTo)
        {
            // With no converter, or with input that is null or not DateTime-based, the input falls
            // through unchanged.
            if (convertTo != null)
            {
                switch (input)
                {
                    case DateTime value:
                        return convertTo(timeZone, value);
                    // This case must stay ahead of the IEnumerable case, because every ICollection
                    // is also enumerable; its known Count lets the array be sized once. Both
                    // sequence branches return T[] boxed as object.
                    case ICollection<DateTime> value:
                        {
                            var target = new T[value.Count];
                            foreach (var (index, item) in MoreEnumerable.Index(value))
                            {
                                target[index] = convertTo(timeZone, item);
                            }
                            return target;
                        }
                    case IEnumerable<DateTime> value:
                        {
                            var list = new List<T>();
                            foreach (var item in value)
                            {
                                list.Add(convertTo(timeZone, item));
                            }
                            return list.ToArray();
                        }
                }
            }
            return input;
        }
        
        public object ValueToParameter(object input, MonConnectorType connectorType,
            MonConnectorAddressQualifier? qualifier)
        {
            // A Timestamp flag is tested first, so a qualifier that also carries other flags still
            // takes the zone-less path.
            if (connectorType == MonConnectorType.Postgres &&
                qualifier is not null &&
                qualifier.Value.HasFlag(MonConnectorAddressQualifier.Timestamp))
            {
                return GenericConvertTo(TimeZoneInfo.Utc, input, PostgresConvertToWithoutTimeZone);
            }

            // This pattern matches only a non-null qualifier equal to Unspecified; a null
            // qualifier or any other value returns the input as is.
            if (connectorType == MonConnectorType.Postgres &&
                qualifier is MonConnectorAddressQualifier.Unspecified)
            {
                return GenericConvertTo(TimeZoneInfo.Utc, input, PostgresConvertToTimeZonedTimestamp);
            }

            return input;
        }

        public object TimestampToParameter(object input, MonConnectorType connectorType)
        {
            var timeZoneService = Owner.GetService<IMonTimeZoneService>();

            var timestampOptions = CyclePrototype.TimestampOptions;
            // The Postgres checks run before the format flags. A Postgres connector whose options
            // are neither Timestamp nor None falls through to the flag checks below.
            if (connectorType == MonConnectorType.Postgres &&
                timestampOptions.HasFlag(MonTimestampOptions.Timestamp))
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, PostgresConvertToWithoutTimeZone);
            }

            if (connectorType == MonConnectorType.Postgres &&
                timestampOptions is MonTimestampOptions.None)
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, PostgresConvertToTimeZonedTimestamp);
            }

            // When several format flags are set, the first match in this order wins:
            // OleAutomation, UnixSeconds, UnixMilliseconds, then Rfc3339.
            if (timestampOptions.HasFlag(MonTimestampOptions.OleAutomation))
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, ConvertToOleAutomation);
            }

            if (timestampOptions.HasFlag(MonTimestampOptions.UnixSeconds))
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, ConvertToSeconds);
            }

            if (timestampOptions.HasFlag(MonTimestampOptions.UnixMilliseconds))
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, ConvertToMilliseconds);
            }

            if (timestampOptions.HasFlag(MonTimestampOptions.Rfc3339))
            {
                return GenericConvertTo(timeZoneService.TimeZone, input, ConvertToRfc3339);
            }

            return input;
        }
    }
}
