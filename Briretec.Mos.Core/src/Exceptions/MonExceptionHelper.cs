using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Exceptions
{
    /// <summary>
    /// Checks that throw an ArgumentException with a message for the user when a setting is given a
    /// value it cannot take.
    /// </summary>
    public static class MonExceptionHelper
    {
        /// <summary>
        /// Throws when the converter finds no time zone by the given name.
        /// </summary>
        public static void ThrowIfTimeZone(MonDateTimeConverter converter, string timeZoneName)
        {
            if (converter == null)
            {
                throw new ArgumentNullException(nameof(converter));
            }

            try
            {
                converter.FindTimeZone(timeZoneName);
            }
            catch (Exception ex) when (ex is TimeZoneNotFoundException || ex is InvalidTimeZoneException || ex is ArgumentException)
            {
                throw new ArgumentException(string.Format(Resources.MonDeviceTimeZoneService_UnableToFindTimeZoneByIana, timeZoneName ?? string.Empty), ex);
            }
        }
    }
}
