// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Collections.Generic;
using System.IO;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Basic Encoding Rules as SNMP uses them: definite lengths, single-byte tags.
    /// </summary>
    internal static class Ber
    {
        public static byte[] Tlv(int tag, byte[] content)
        {
            var length = EncodeLength(content.Length);
            var result = new byte[1 + length.Length + content.Length];
            result[0] = (byte)tag;
            Buffer.BlockCopy(length, 0, result, 1, length.Length);
            Buffer.BlockCopy(content, 0, result, 1 + length.Length, content.Length);
            return result;
        }

        public static byte[] Concat(IEnumerable<byte[]> parts)
        {
            var stream = new MemoryStream();
            foreach (var part in parts)
                stream.Write(part, 0, part.Length);
            return stream.ToArray();
        }

        private static byte[] EncodeLength(int length)
        {
            if (length < 0x80)
                return new[] { (byte)length };

            var bytes = new List<byte>();
            for (var value = length; value > 0; value >>= 8)
                bytes.Insert(0, (byte)value);
            bytes.Insert(0, (byte)(0x80 | bytes.Count));
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads one TLV at index, moves index past it and returns its tag and contents.
        /// </summary>
        public static byte[] Read(byte[] data, ref int index, int end, out int tag)
        {
            if (index + 2 > end)
                throw new SnmpException("Truncated BER data.");

            tag = data[index++];
            int length = data[index++];
            if ((length & 0x80) != 0)
            {
                var count = length & 0x7F;
                if (count == 0 || count > 4 || index + count > end)
                    throw new SnmpException("Unsupported BER length.");
                length = 0;
                for (var i = 0; i < count; i++)
                    length = (length << 8) | data[index++];
            }

            if (length < 0 || index + length > end)
                throw new SnmpException("BER length runs past the data.");

            var content = new byte[length];
            Buffer.BlockCopy(data, index, content, 0, length);
            index += length;
            return content;
        }

        /// <summary>
        /// Two's complement, shortest form.
        /// </summary>
        public static byte[] SignedContent(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        /// <summary>
        /// Unsigned value, with a leading zero where the high bit would read as a sign.
        /// </summary>
        public static byte[] UnsignedContent(ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (value != 0);
            if ((bytes[0] & 0x80) != 0)
                bytes.Insert(0, 0);
            return bytes.ToArray();
        }

        public static long ToSigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 8)
                throw new SnmpException("Bad integer length.");
            long value = (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (var b in content)
                value = (value << 8) | b;
            return value;
        }

        public static ulong ToUnsigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 9)
                throw new SnmpException("Bad unsigned length.");
            ulong value = 0;
            foreach (var b in content)
                value = (value << 8) | b;
            return value;
        }
    }
}
