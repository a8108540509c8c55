/*
 * Makes conversions between strings and byte arrays (ASCII, UTF-8, UTF-16 and UTF-32) and string
 * formatting callable from templates. Each static method forwards unchanged to one shared
 * MonJsTextUtils instance.
 */
using Briretec.Mos.Core.Runtime.Scripts.Js;
using Scriban.Runtime;
using System.Diagnostics.CodeAnalysis;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  [SuppressMessage("ReSharper", "StringLiteralTypo")]
  public class MonScribanText : ScriptObject
  {
    /// <summary>
    /// Registered by MonScribanEntryBase under xtext and mos_text.
    /// </summary>
    public static readonly MonScribanText Instance = new MonScribanText();

    private static readonly MonJsTextUtils Text = new MonJsTextUtils();

    public static byte[] AsciiToBytes(string text)
    {
      return Text.AsciiToBytes(text);
    }

    public static string BytesToAscii(byte[] bytes)
    {
      return Text.BytesToAscii(bytes);
    }

    public static byte[] Utf8ToBytes(string text)
    {
      return Text.Utf8ToBytes(text);
    }

    public static string BytesToUtf8(byte[] bytes)
    {
      return Text.BytesToUtf8(bytes);
    }

    public static byte[] Utf16ToBytes(string text)
    {
      return Text.Utf16ToBytes(text);
    }

    public static string BytesToUtf16(byte[] bytes)
    {
      return Text.BytesToUtf16(bytes);
    }

    public static byte[] Utf32ToBytes(string text)
    {
      return Text.Utf32ToBytes(text);
    }

    public static string BytesToUtf32(byte[] bytes)
    {
      return Text.BytesToUtf32(bytes);
    }

    /// <summary>
    /// The arguments are handed on as one array, exactly as the template supplied them.
    /// </summary>
    public static string Format(string format, params object[] args)
    {
      return Text.Format(format, args);
    }
  }
}
