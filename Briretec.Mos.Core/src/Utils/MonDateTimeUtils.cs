using System;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Time helpers: the uptime clock that intervals are measured on, UTC bounds and conversions.
    /// </summary>
    public static class MonDateTimeUtils
    {
        /// <summary>
        /// A delay that never ends on its own (as for MonClock.WaitAsync and Task.Delay).
        /// </summary>
        public const int InfinityDelay = -1;

        public static readonly DateTime MinUtc = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

        public static readonly DateTime MaxUtc = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc);

        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A time that stands for "no time given".
        /// </summary>
        public static readonly DateTime UnspecifiedTime = DateTime.MinValue;

        private static readonly Regex Rfc3339Regex = new Regex(
            @"^\s*(\d{4}-\d{2}-\d{2})[Tt ](\d{2}:\d{2}:\d{2})(\.\d+)?([Zz]|[+-]\d{2}:?\d{2})?\s*$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Milliseconds since the system started; it is not affected by changes of the wall clock.
        /// </summary>
        public static long UptimeMilliseconds => Environment.TickCount64;

        /// <summary>
        /// True when interval milliseconds of uptime have passed since timestamp. With zeroIsDue a
        /// zero timestamp (never done) is due at once.
        /// </summary>
        public static bool IsTimeTo(this long timestamp, long interval, bool zeroIsDue = false)
        {
            if (zeroIsDue && timestamp == 0)
            {
                return true;
            }

            return UptimeMilliseconds - timestamp >= interval;
        }

        /// <summary>
        /// Like IsTimeTo, and when it is time the timestamp is set to now, so the next time comes
        /// one interval later.
        /// </summary>
        public static bool IsTimeToEx(ref long timestamp, long interval, bool zeroIsDue)
        {
            if (!IsTimeTo(timestamp, interval, zeroIsDue))
            {
                return false;
            }

            timestamp = UptimeMilliseconds;
            return true;
        }

        public static long ToUnixMilliseconds(this DateTime time)
        {
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
            return (long) (utc - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Converts a time of the given zone to UTC.
        /// </summary>
        public static DateTime ToUtc(DateTime time, TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                throw new ArgumentNullException(nameof(timeZone));
            }

            if (time.Kind == DateTimeKind.Utc)
            {
                return time;
            }

            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), timeZone);
        }

        /// <summary>
        /// The length of the time span counted in the given unit.
        /// </summary>
        public static BigInteger TimeSpanToBigInteger(TimeSpan span, MonTimestampUnit unit)
        {
            var ticks = new BigInteger(span.Ticks);
            switch (unit)
            {
                case MonTimestampUnit.Ns:
                    return ticks * 100;
                case MonTimestampUnit.Us:
                    return ticks / 10;
                case MonTimestampUnit.Ms:
                    return ticks / TimeSpan.TicksPerMillisecond;
                case MonTimestampUnit.S:
                    return ticks / TimeSpan.TicksPerSecond;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }

        /// <summary>
        /// Parses an RFC 3339 time ("2024-05-01T12:30:00.123456789+02:00"). The text is normalized
        /// first: a lowercase or space separator is accepted, fractions finer than 100 ns are cut,
        /// and a missing offset means UTC.
        /// </summary>
        public static bool TryParseRfc3339WithNormalization(string input, out DateTimeOffset result)
        {
            result = default;
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            var match = Rfc3339Regex.Match(input);
            if (!match.Success)
            {
                return false;
            }

            var fraction = match.Groups[3].Success ? match.Groups[3].Value : string.Empty;
            if (fraction.Length > 8)
            {
                fraction = fraction.Substring(0, 8);
            }

            var offset = match.Groups[4].Success ? match.Groups[4].Value : "Z";
            if (offset == "z" || offset == "Z")
            {
                offset = "+00:00";
            }
            else if (offset.Length == 5)
            {
                offset = offset.Substring(0, 3) + ":" + offset.Substring(3);
            }

            var normalized = $"{match.Groups[1].Value}T{match.Groups[2].Value}{fraction}{offset}";
            return DateTimeOffset.TryParse(normalized, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }
    }
}
