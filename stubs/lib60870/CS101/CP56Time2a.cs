// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Seven-octet binary time: milliseconds of the minute, minute (with invalid bit), hour (with
    /// summer-time bit), day of month and week, month and two-digit year.
    /// </summary>
    public class CP56Time2a
    {
        private readonly byte[] _encoded = new byte[7];

        public CP56Time2a(DateTime time)
        {
            Milliseconds = time.Second * 1000 + time.Millisecond;
            _encoded[2] = (byte)time.Minute;
            _encoded[3] = (byte)time.Hour;
            _encoded[4] = (byte)(time.Day | ((time.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)time.DayOfWeek) << 5));
            _encoded[5] = (byte)time.Month;
            _encoded[6] = (byte)(time.Year % 100);
        }

        public CP56Time2a(byte[] msg, int startIndex)
        {
            if (msg.Length < startIndex + 7)
                throw new ASDUParsingException("Message too small for parsing CP56Time2a");
            Buffer.BlockCopy(msg, startIndex, _encoded, 0, 7);
        }

        public int Milliseconds
        {
            get => _encoded[0] | (_encoded[1] << 8);
            set
            {
                _encoded[0] = (byte)value;
                _encoded[1] = (byte)(value >> 8);
            }
        }

        public int Minute => _encoded[2] & 0x3F;

        public int Hour => _encoded[3] & 0x1F;

        public int DayOfMonth => _encoded[4] & 0x1F;

        public int Month => _encoded[5] & 0x0F;

        public int Year => _encoded[6] & 0x7F;

        /// <summary>
        /// The time with the two-digit year counted from startYear (2000 reads year 24 as 2024).
        /// </summary>
        public DateTime GetDateTime(int startYear)
        {
            var day = Math.Max(DayOfMonth, 1);
            var month = Math.Max(Month, 1);
            return new DateTime(startYear + Year, month, day, Hour, Minute, 0).AddMilliseconds(Milliseconds);
        }

        public byte[] GetEncodedValue() => (byte[])_encoded.Clone();
    }
}
