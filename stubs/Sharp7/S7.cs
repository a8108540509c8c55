// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in Briretec.Mos.Devices.Runtime (S7).
using System;

namespace Sharp7
{
    /// <summary>
    /// Helpers for S7 data in a byte buffer.
    /// </summary>
    public static class S7
    {
        /// <summary>
        /// Reads an S7 DATE_AND_TIME (8 BCD bytes: year, month, day, hour, minute, second, then
        /// milliseconds in three digits and the weekday in the last nibble). Years 90-99 are
        /// 1990-1999, 00-89 are 2000-2089.
        /// </summary>
        public static DateTime GetDateTimeAt(byte[] buffer, int pos)
        {
            var year = FromBcd(buffer[pos]);
            year += year < 90 ? 2000 : 1900;
            var month = FromBcd(buffer[pos + 1]);
            var day = FromBcd(buffer[pos + 2]);
            var hour = FromBcd(buffer[pos + 3]);
            var minute = FromBcd(buffer[pos + 4]);
            var second = FromBcd(buffer[pos + 5]);
            var millisecond = FromBcd(buffer[pos + 6]) * 10 + (buffer[pos + 7] >> 4);

            try
            {
                return new DateTime(year, month, day, hour, minute, second, millisecond);
            }
            catch (ArgumentOutOfRangeException)
            {
                return new DateTime(0);
            }
        }

        public static void SetDateTimeAt(byte[] buffer, int pos, DateTime value)
        {
            var year = value.Year;
            if (year < 1990 || year > 2089)
                throw new ArgumentOutOfRangeException(nameof(value), value, "S7 DATE_AND_TIME holds years 1990 to 2089.");

            buffer[pos] = ToBcd(year % 100);
            buffer[pos + 1] = ToBcd(value.Month);
            buffer[pos + 2] = ToBcd(value.Day);
            buffer[pos + 3] = ToBcd(value.Hour);
            buffer[pos + 4] = ToBcd(value.Minute);
            buffer[pos + 5] = ToBcd(value.Second);
            buffer[pos + 6] = ToBcd(value.Millisecond / 10);
            buffer[pos + 7] = (byte)(((value.Millisecond % 10) << 4) | ((int)value.DayOfWeek + 1));
        }

        private static int FromBcd(byte b) => (b >> 4) * 10 + (b & 0x0F);

        private static byte ToBcd(int value) => (byte)(((value / 10) << 4) | (value % 10));
    }
}
