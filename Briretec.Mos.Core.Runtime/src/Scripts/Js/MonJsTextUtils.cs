/*
 * Converts between strings and byte arrays for scripts in ASCII, UTF-8, UTF-16 and UTF-32, and
 * wraps string.Format. None of the methods keeps state.
 */
using System.Text;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    public sealed class MonJsTextUtils : MonJsObject
    {
        public const string TEXT_UTILS_REFERENCE_NAME = "MosText";

        public byte[] AsciiToBytes(string text)
        {
            // Characters outside ASCII become '?', so "é" comes back as the single byte 3F.
            return Encoding.ASCII.GetBytes(text);
        }

        public string BytesToAscii(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        public byte[] Utf8ToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public string BytesToUtf8(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public byte[] Utf16ToBytes(string text)
        {
            // Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte order mark, so
            // "A" gives 41 00.
            return Encoding.Unicode.GetBytes(text);
        }

        public string BytesToUtf16(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes);
        }

        public byte[] Utf32ToBytes(string text)
        {
            return Encoding.UTF32.GetBytes(text);
        }

        public string BytesToUtf32(byte[] bytes)
        {
            return Encoding.UTF32.GetString(bytes);
        }

        /// <summary>
        /// string.Format throws FormatException when a placeholder has no matching argument, for
        /// example "{1}" with one argument.
        /// </summary>
        public string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
