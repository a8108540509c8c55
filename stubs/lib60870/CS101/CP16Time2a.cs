// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in part 007 (IEC60870).
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Two-octet time in milliseconds (0 to 59999), used for delays.
    /// </summary>
    public class CP16Time2a
    {
        public CP16Time2a(ushort elapsedTimeInMs)
        {
            ElapsedTimeInMs = elapsedTimeInMs;
        }

        public CP16Time2a(byte[] msg, int startIndex)
        {
            if (msg.Length < startIndex + 2)
                throw new ASDUParsingException("Message too small for parsing CP16Time2a");
            ElapsedTimeInMs = (ushort)(msg[startIndex] | (msg[startIndex + 1] << 8));
        }

        public ushort ElapsedTimeInMs { get; set; }

        public byte[] GetEncodedValue() => new[] { (byte)ElapsedTimeInMs, (byte)(ElapsedTimeInMs >> 8) };
    }
}
