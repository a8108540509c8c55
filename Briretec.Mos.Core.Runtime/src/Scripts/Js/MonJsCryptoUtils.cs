/*
 * Exposes byte-level helpers to scripts: Base64 conversion through BouncyCastle, SHA and MD5
 * digests and hex text through CryptoUtils, random GUIDs, and form-style encoding of key/value
 * arrays. EncodeUri copies the two arrays into a dictionary. GetContentByteArray joins the pairs
 * as key=value with '&', passing each part through Encode, and returns UTF-8 bytes. EncodeUri then
 * turns those bytes straight back into a string.
 */
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Org.BouncyCastle.Utilities.Encoders;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    /// <summary>
    /// Provides JS crypto utilities.
    /// </summary>
    /// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsObject" />
    public sealed class MonJsCryptoUtils : MonJsObject
    {
        public const string CRYPTO_UTILS_REFERENCE_NAME = "MosCrypto";

        /// <summary>
        /// Returns the Base64 text as ASCII bytes rather than a string; use ToBase64String when the
        /// script needs text.
        /// </summary>
        public byte[] ToBase64(byte[] input)
        {
            return Base64.Encode(input);
        }

        /// <summary>
        /// Expects Base64 text given as bytes and returns the decoded raw bytes, the inverse of
        /// ToBase64.
        /// </summary>
        public byte[] FromBase64(byte[] input)
        {
            return Base64.Decode(input);
        }

        public string ToBase64String(byte[] input)
        {
            return Base64.ToBase64String(input);
        }
        
        public byte[] GetSha1Hash(byte[] input)
        {
            return CryptoUtils.GetSha1Hash(input); 
        }

        public byte[] GetSha256Hash(byte[] input)
        {
            return CryptoUtils.GetSha256Hash(input);
        }

        public byte[] GetSha384Hash(byte[] input)
        {
            return CryptoUtils.GetSha384Hash(input);
        }

        public byte[] GetSha512Hash(byte[] input)
        {
            return CryptoUtils.GetSha512Hash(input);
        }

        public byte[] GetMd5Hash(byte[] input)
        {
            return CryptoUtils.GetMd5Hash(input);
        }

        public string BytesToHex(byte[] input)
        {
            return CryptoUtils.BytesToHex(input);
        }

        /// <summary>
        /// Each call makes a new random GUID and returns its 16 bytes in .NET Guid byte order.
        /// </summary>
        public byte[] GetGuidAsBytes()
        {
            return System.Guid.NewGuid().ToByteArray();
        }

        public string GetGuidAsString()
        {
            // Format "D" gives 32 hex digits grouped 8-4-4-4-12 with hyphens, without braces.
            return System.Guid.NewGuid().ToString("D");
        }
        
        /// <summary>
        /// Percent-encodes with EscapeDataString, then turns encoded spaces into '+', so "a
        /// b&amp;c" becomes "a+b%26c"; null and empty both give an empty string.
        /// </summary>
        private static string Encode(string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            return System.Uri.EscapeDataString(data).Replace("%20", "+");
        }

        private static byte[] GetContentByteArray(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> nameValueCollection)
        {
            if (nameValueCollection == null)
                throw new System.ArgumentNullException(nameof(nameValueCollection));

            var sb = new StringBuilder();
            foreach (var keyValuePair in nameValueCollection)
            {
                // The separator is added before every pair except the first, so two pairs give
                // "k1=v1&k2=v2" with no trailing '&'.
                if (sb.Length > 0)
                    sb.Append('&');
                sb.Append(Encode(keyValuePair.Key));
                sb.Append('=');
                sb.Append(Encode(keyValuePair.Value));
            }

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Aux function for quick and dirty URI encoding.
        /// Expects a JS-array of keys and values.
        /// </summary>
        /// <param name="keys">An array of strings that are used as keys.</param>
        /// <param name="values">An array of strings that are used as values.</param>
        /// <returns>A formatted URI.</returns>
        public string EncodeUri(System.Array keys, System.Array values)
        {
            // Empty key arrays are rejected first, then arrays whose lengths differ, before
            // anything is built.
            if (keys.Length <= 0)
                throw new System.ArgumentException(nameof(keys));
            if (keys.Length != values.Length)
                throw new System.ArgumentException(Resources.Error_Common_InvalidArrayLength);

            var nameValue = new System.Collections.Generic.Dictionary<string, string>();
            // Each element becomes text through ToString(). Dictionary.Add throws on a null key or
            // a repeated key, so two keys with the same text make the whole call fail.
            for (var i = 0; i < keys.Length; i++)
                nameValue.Add(keys.GetValue(i)?.ToString(), values.GetValue(i)?.ToString());

            // Example: keys ["a","b c"] with values ["1","x&y"] give "a=1&b+c=x%26y".
            var byteArray = GetContentByteArray(nameValue);
            return Encoding.UTF8.GetString(byteArray);
        }
    }
}
