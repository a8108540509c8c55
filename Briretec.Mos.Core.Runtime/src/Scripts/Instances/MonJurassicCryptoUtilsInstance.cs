using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Jurassic;
using Jurassic.Library;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Properties;
using Org.BouncyCastle.Utilities.Encoders;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides JS -&gt; C# crypto/hashing functions.
    /// </summary>
    public sealed class MonJurassicCryptoUtilsInstance : ObjectInstance
    {
        /// <summary>
        /// The script variable to use when accessing <see cref="MonJurassicCryptoUtilsInstance"/>.
        /// </summary>
        public const string CRYPTO_UTILS_REFERENCE_NAME = "MosCrypto";

        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine</param>
        public MonJurassicCryptoUtilsInstance(ScriptEngine engine) : base(engine)
        {
            PopulateFunctions();
            PopulateFields();
        }

        /// <summary>
        /// Converts byte array to base64 equivalent array
        /// </summary>
        /// <param name="input">The byte array to convert.</param>
        /// <returns>The base64 equivalent of request array</returns>
        [JSFunction(Name = "toBase64")]
        public TypedArrayInstance ToBase64(TypedArrayInstance input)
        {
            // The cast assumes the typed array converts to byte[]; any other element type fails
            // here with an InvalidCastException.
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            // Returns the Base64 text as ASCII bytes rather than a string, e.g. 3 input bytes
            // become 4 output bytes.
            return MonJurassicUtils.ToJurassic(Engine, Base64.Encode(buf));
        }

        /// <summary>
        /// Converts byte array from base64 to byte array
        /// </summary>
        [JSFunction(Name = "fromBase64")]
        public TypedArrayInstance FromBase64(TypedArrayInstance input)
        {
            // Input is Base64 text held as bytes; malformed text makes the BouncyCastle decoder
            // throw.
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return MonJurassicUtils.ToJurassic(Engine, Base64.Decode(buf));
        }

        /// <summary>
        /// Converts byte array to base64 encoded string
        /// </summary>
        /// <param name="input">The byte array to convert.</param>
        /// <returns>The base64 equivalent string</returns>
        [JSFunction(Name = "toBase64String")]
        public string ToBase64String(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return Base64.ToBase64String(buf);
        }

        /// <summary>
        /// Computes the hash value for SHA1.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>SHA1 byte array</returns>
        [JSFunction(Name = "getSha1Hash")]
        public TypedArrayInstance GetSha1Hash(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            // SHA-1 gives 20 bytes, SHA-256 32, SHA-384 48, SHA-512 64 and MD5 16.
            return MonJurassicUtils.ToJurassic(Engine, CryptoUtils.GetSha1Hash(buf));
        }

        /// <summary>
        /// Computes the hash value for SHA256.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>SHA256 byte array</returns>
        [JSFunction(Name = "getSha256Hash")]
        public TypedArrayInstance GetSha256Hash(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return MonJurassicUtils.ToJurassic(Engine, CryptoUtils.GetSha256Hash(buf));
        }

        /// <summary>
        /// Computes the hash value for SHA384.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>SHA384 byte array</returns>
        [JSFunction(Name = "getSha384Hash")]
        public TypedArrayInstance GetSha384Hash(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return MonJurassicUtils.ToJurassic(Engine, CryptoUtils.GetSha384Hash(buf));
        }

        /// <summary>
        /// Computes the hash value for SHA512.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>SHA512 byte array</returns>
        [JSFunction(Name = "getSha512Hash")]
        public TypedArrayInstance GetSha512Hash(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return MonJurassicUtils.ToJurassic(Engine, CryptoUtils.GetSha512Hash(buf));
        }

        /// <summary>
        /// Computes the hash value for MD5.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>MD5 byte array</returns>
        [JSFunction(Name = "getMd5Hash")]
        public TypedArrayInstance GetMd5Hash(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return MonJurassicUtils.ToJurassic(Engine, CryptoUtils.GetMd5Hash(buf));
        }

        /// <summary>
        /// Converts the byte array to its equivalent string representation that is encoded with hex characters.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>hex string of byte array</returns>
        [JSFunction(Name = "bytesToHex")]
        public string BytesToHex(TypedArrayInstance input)
        {
            var buf = (byte[]) MonJurassicUtils.FromJurassic(input);
            return CryptoUtils.BytesToHex(buf);
        }

        /// <summary>
        /// Generate a guid (uuid) 
        /// </summary>
        [JSFunction(Name = "getGuidAsBytes")]
        public TypedArrayInstance GetGuidAsBytes()
        {
            // Guid.ToByteArray stores the first three fields little-endian, so this byte order
            // differs from the order of the "D" string.
            var guidBytes = Guid.NewGuid().ToByteArray();
            return MonJurassicUtils.ToJurassic(Engine, guidBytes);
        }

        /// <summary>
        /// Generate a guid (uuid) 
        /// </summary>
        [JSFunction(Name = "getGuidAsString")]
        public string GetGuidAsString()
        {
            // The "D" format gives 36 characters: 32 hex digits in groups of 8-4-4-4-12 joined by
            // hyphens.
            return Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Turns two arrays into a url encoded string
        /// </summary>
        [JSFunction(Name = "encodeUri")]
        public string EncodeUri(ArrayInstance keys, ArrayInstance values)
        {
            // An empty key list is rejected even though an empty query string could be encoded.
            if (keys.Length == 0)
            {
                throw new ArgumentException("keys");
            }

            // Keys and values are paired by index, so the two arrays must be the same length.
            if (keys.Length != values.Length)
            {
                throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);
            }

            var map = new Dictionary<string, string>();

            for (uint i = 0; i < keys.Length; i++)
            {
                // Dictionary.Add throws on a duplicate key, so repeated keys are rejected rather
                // than encoded twice; null or undefined entries become their string form.
                map.Add(keys[i].ToString(), values[i].ToString());
            }

            // FormUrlEncodedContent gives application/x-www-form-urlencoded text, e.g. keys
            // ["a","b"] and values ["1","x y"] give "a=1&b=x+y".
            Task<string> task = new FormUrlEncodedContent(map).ReadAsStringAsync();
            // Blocks the script thread until the async read completes, because JS functions here
            // return synchronously.
            task.Wait();
            return task.Result;
        }
    }
}
