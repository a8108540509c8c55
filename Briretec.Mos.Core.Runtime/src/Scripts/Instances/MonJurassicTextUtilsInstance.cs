/*
 * Gives scripts a set of text helpers. Each pair converts a JS string into a typed byte array or
 * back, using ASCII, UTF-8, UTF-16 or UTF-32. Native bytes pass through MonJurassicUtils in both
 * directions. Format unwraps script arguments and hands them to .NET composite formatting. The
 * constructor calls PopulateFunctions, which makes the JSFunction methods callable from scripts.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jurassic;
using Jurassic.Library;

#endregion

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public sealed class MonJurassicTextUtilsInstance : ObjectInstance
    {
        public const string TEXT_UTILS_REFERENCE_NAME = "MosText";

        public MonJurassicTextUtilsInstance(ScriptEngine engine) : base(engine)
        {
            PopulateFunctions();
            PopulateFields();
        }

        [JSFunction(Name = "asciiToBytes")]
        public TypedArrayInstance AsciiToBytes(string text)
        {
            // Characters outside ASCII become '?' (0x3F), so "é" encodes to a single 0x3F byte.
            var bytes = Encoding.ASCII.GetBytes(text);
            return MonJurassicUtils.ToJurassic(Engine, bytes);
        }

        [JSFunction(Name = "bytesToAscii")]
        public string BytesToAscii(TypedArrayInstance bytes)
        {
            // The cast expects the typed array to convert to a byte[]. Any other element type
            // fails with InvalidCastException.
            var nativeBytes = (byte[]) MonJurassicUtils.FromJurassic(bytes);
            // Bytes above 0x7F decode as '?' instead of raising an error.
            return Encoding.ASCII.GetString(nativeBytes);
        }

        [JSFunction(Name = "utf8ToBytes")]
        public TypedArrayInstance Utf8ToBytes(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return MonJurassicUtils.ToJurassic(Engine, bytes);
        }

        [JSFunction(Name = "bytesToUtf8")]
        public string BytesToUtf8(TypedArrayInstance bytes)
        {
            var nativeBytes = (byte[]) MonJurassicUtils.FromJurassic(bytes);
            return Encoding.UTF8.GetString(nativeBytes);
        }

        [JSFunction(Name = "utf16ToBytes")]
        public TypedArrayInstance Utf16ToBytes(string text)
        {
            // Encoding.Unicode is little-endian UTF-16 with no byte order mark, so "A" becomes
            // 0x41 0x00.
            var bytes = Encoding.Unicode.GetBytes(text);
            return MonJurassicUtils.ToJurassic(Engine, bytes);
        }

        [JSFunction(Name = "bytesToUtf16")]
        public string BytesToUtf16(TypedArrayInstance bytes)
        {
            var nativeBytes = (byte[]) MonJurassicUtils.FromJurassic(bytes);
            // An odd trailing byte cannot form a code unit and decodes as the replacement
            // character.
            return Encoding.Unicode.GetString(nativeBytes);
        }

        [JSFunction(Name = "utf32ToBytes")]
        public TypedArrayInstance Utf32ToBytes(string text)
        {
            // Little-endian, four bytes per code point, with no byte order mark.
            var bytes = Encoding.UTF32.GetBytes(text);
            return MonJurassicUtils.ToJurassic(Engine, bytes);
        }

        [JSFunction(Name = "bytesToUtf32")]
        public string BytesToUtf32(TypedArrayInstance bytes)
        {
            var nativeBytes = (byte[]) MonJurassicUtils.FromJurassic(bytes);
            return Encoding.UTF32.GetString(nativeBytes);
        }

        [JSFunction(Name = "format")]
        public string Format(string format, params object[] args)
        {
            var jsArgs = new List<object>();
            if (args != null)
            {
                // Each script value is converted to a .NET object so that numeric and date format
                // specifiers apply to it.
                jsArgs.AddRange(args.Select(MonJurassicUtils.FromJurassic));
            }

            // Uses .NET placeholder syntax, not JS templates. For example, format("{0}-{1}", 1,
            // "a") gives "1-a". A placeholder index beyond the supplied arguments throws
            // FormatException.
            return string.Format(format, jsArgs.ToArray());
        }
    }
}
