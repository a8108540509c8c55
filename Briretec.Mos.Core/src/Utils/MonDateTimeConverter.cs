using System;
using TimeZoneConverter;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Resolves a time zone name as the device time zone service does: "LOCAL_TZ" is the zone of
    /// this machine, "Etc/UTC" is UTC, any other name is an IANA (or Windows) zone name.
    /// </summary>
    public sealed class MonDateTimeConverter
    {
        public const string LOCAL_TIME_ZONE_NAME = "LOCAL_TZ";

        public const string UTC_TIME_ZONE_NAME = "Etc/UTC";

        /// <summary>
        /// Throws TimeZoneNotFoundException for a name no zone has, and ArgumentNullException for
        /// null.
        /// </summary>
        public TimeZoneInfo FindTimeZone(string timeZoneName)
        {
            if (timeZoneName == LOCAL_TIME_ZONE_NAME)
            {
                return TimeZoneInfo.Local;
            }

            if (timeZoneName == UTC_TIME_ZONE_NAME)
            {
                return TimeZoneInfo.Utc;
            }

            return TZConvert.GetTimeZoneInfo(timeZoneName);
        }
    }
}
