/*
 * Makes Base64, hashing, hex, GUID and URI-encoding helpers callable from templates as a Scriban
 * script object. Each static method forwards its argument unchanged to one shared MonJsCryptoUtils
 * instance and returns that instance's result.
 */
using Briretec.Mos.Core.Runtime.Scripts.Js;
using Scriban.Runtime;
using System.Diagnostics.CodeAnalysis;
using Scriban.Syntax;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public class MonScribanCrypto : ScriptObject
  {
    /// <summary>
    /// The single instance that MonScribanEntryBase registers under both xcrypto and mos_crypto.
    /// </summary>
    public static readonly MonScribanCrypto Instance = new MonScribanCrypto();

    /// <summary>
    /// Static and shared by every call, so no state is created per template.
    /// </summary>
    private static readonly MonJsCryptoUtils Crypto = new MonJsCryptoUtils();

    /// <summary>
    /// Returns bytes, not text. Use ToBase64String when the encoded form is needed as a string.
    /// </summary>
    public static byte[] ToBase64(byte[] input)
    {
      return Crypto.ToBase64(input);
    }

    public static byte[] FromBase64(byte[] input)
    {
      return Crypto.FromBase64(input);
    }

    public static string ToBase64String(byte[] input)
    {
      return Crypto.ToBase64String(input);
    }

    public static byte[] GetSha1Hash(byte[] input)
    {
      return Crypto.GetSha1Hash(input);
    }

    public static byte[] GetSha256Hash(byte[] input)
    {
      return Crypto.GetSha256Hash(input);
    }

    public static byte[] GetSha384Hash(byte[] input)
    {
      return Crypto.GetSha384Hash(input);
    }

    public static byte[] GetSha512Hash(byte[] input)
    {
      return Crypto.GetSha512Hash(input);
    }

    public static byte[] GetMd5Hash(byte[] input)
    {
      return Crypto.GetMd5Hash(input);
    }

    public static string BytesToHex(byte[] input)
    {
      return Crypto.BytesToHex(input);
    }

    public static byte[] GetGuidAsBytes()
    {
      return Crypto.GetGuidAsBytes();
    }

    public static string GetGuidAsString()
    {
      return Crypto.GetGuidAsString();
    }
    
    /// <summary>
    /// The keys and values arrays are passed through as given, with no length check here.
    /// </summary>
    public static string EncodeUri(string[] keys, string[] values)
    {
      return Crypto.EncodeUri(keys, values);
    }
  }
}
