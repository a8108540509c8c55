/*
 * Static helpers for hashing, hex and Base64 encoding, a repeating-key XOR, and RSA with PKCS#1
 * v1.5 padding through BouncyCastle. String overloads encode the text first and pass the bytes to
 * the byte-array overloads: UTF-8 for hashes, UTF-32 for the RSA string methods. RsaEncryptString
 * cuts its bytes into 86-byte blocks, encrypts each through RsaEncrypt and joins the Base64 of
 * every ciphertext. RsaDecryptString reverses this by cutting 172-character chunks, decrypting
 * each through RsaDecrypt and decoding the joined bytes. The class keeps no state, and every hash
 * object is created and disposed inside its own call.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;
using System;
using System.Collections;

namespace Briretec.Common.Utils
{
    public class CryptoUtils
    {
        /// <summary>
        /// A SHA-1 digest is 20 bytes, and 20 mod 3 = 2, so the Base64 text from
        /// GetSha1HashAsBase64 is always 28 characters ending in exactly one padding '='.
        /// </summary>
        public const string SHA1_BASE64_TAIL = @"=";

        public static string GetMd5HashAsHex(string input)
        {
            return GetMd5HashAsHex(Encoding.UTF8.GetBytes(input));
        }

        public static string GetMd5HashAsHex(byte[] input)
        {
            MD5 md5Hash = null;

            try
            {
                md5Hash = MD5.Create();

                // Compute the hash of the input bytes.
                byte[] data = md5Hash.ComputeHash(input);

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                var sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one dataa hexadecimal string.
                foreach (byte t in data)
                {
                    // X2 gives two uppercase hex digits per byte, so the result is 32 characters;
                    // BytesToHex writes lowercase, so the two outputs differ in case for the same
                    // digest.
                    sBuilder.Append(t.ToString("X2"));
                }

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }
            finally
            {
                md5Hash?.Dispose();
            }
        }

        public static bool IsValidMd5(string md5)
        {
            // Accepts exactly 32 hex digits in either case, which covers both the uppercase output
            // of GetMd5HashAsHex and the lowercase output of BytesToHex.
            if (md5 == null || md5.Length != 32) return false;
            
            foreach (char c in md5)
            {
                if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
                {
                    continue;
                }
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// XORs the value with the key to generate an encrypted value 
        /// XORs the encrypted value with the key to generate the value
        /// </summary>
        public static string XorEncryptDecrypt(string text, string key)
        {
            var result = new StringBuilder();

            for (int c = 0; c < text.Length; c++)
            {
                // The key repeats cyclically through c % key.Length, and XOR of each UTF-16 code
                // unit is its own inverse, so a second call with the same key restores the text;
                // an empty key makes the modulo throw DivideByZeroException for any non-empty
                // text.
                result.Append((char)((uint)text[c] ^ (uint)key[c % key.Length]));
            }
            return result.ToString();
        }

        public static string GetSha1HashAsBase64(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            return GetSha1HashAsBase64(Encoding.UTF8.GetBytes(input));
        }

        public static string GetSha1HashAsBase64(byte[] input)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(input);

                return Convert.ToBase64String(hash);
            }
        }

        public static byte[] RsaEncrypt(byte[] bytesToEncrypt, string publicKey)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            using (var sr = new StringReader(publicKey))
            {
                var pr = new PemReader(sr);
                // The cast needs the PEM object to be a single key parameter, not a key pair, and
                // the key is parsed again on every call, including once per block from
                // RsaEncryptString.
                var key = (AsymmetricKeyParameter)pr.ReadObject();
                engine.Init(true, key);
            }

            return engine.ProcessBlock(bytesToEncrypt, 0, bytesToEncrypt.Length);
        }

        public static string RsaEncryptString(string inputString, string publicKeyPem)
        {
            // UTF-32 makes every character 4 bytes and 86 is not a multiple of 4, so a block
            // boundary can fall inside a character; this works because RsaDecryptString rejoins
            // all decrypted bytes before decoding once.
            var inputBytes = Encoding.UTF32.GetBytes(inputString);
            const int blockSize = 86;
            int length = inputBytes.Length;
            int blockCount = length / blockSize;
            var result = new StringBuilder();
            for (int blockIndex = 0; blockIndex <= blockCount; blockIndex++)
            {
                // Each block is 86 bytes except the last, which takes the remainder; for 25
                // characters (100 bytes) blockCount is 1, giving blocks of 86 and 14 bytes.
                byte[] block = new byte[length - blockSize * blockIndex > blockSize ? blockSize : length - blockSize * blockIndex];
                Buffer.BlockCopy(inputBytes, blockSize * blockIndex, block, 0, block.Length);
                var blockEncrypt = RsaEncrypt(block, publicKeyPem);
                // The Base64 strings are joined with no separator, so RsaDecryptString can split
                // them only because every ciphertext has the same length.
                result.Append(Convert.ToBase64String(blockEncrypt));
            }

            return result.ToString();
        }

        public static byte[] RsaDecrypt(byte[] bytesToDecrypt, string privateKey)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            using (var sr = new StringReader(privateKey))
            {
                var pr = new PemReader(sr);
                // The PEM must decode to a key pair, as a traditional RSA private key block does,
                // and only its Private half is used.
                var key = (AsymmetricCipherKeyPair)pr.ReadObject();
                engine.Init(false, key.Private);
            }

            return engine.ProcessBlock(bytesToDecrypt, 0, bytesToDecrypt.Length);
        }

        public static string RsaDecryptString(string inputString, string privateKeyPem)
        {
            int blockSize = 172; // 128 encrypted base 64 bytes
            // Integer division drops any characters past the last whole 172-character chunk, so a
            // trailing partial chunk is never decrypted.
            int blockCount = inputString.Length / blockSize;
            var resultStringBytes = new ArrayList();
            for (int blockIndex = 0; blockIndex < blockCount; blockIndex++)
            {
                // 172 Base64 characters decode to 128 bytes, so this matches RsaEncryptString
                // output only when every ciphertext is 128 bytes long, as with a 1024-bit key.
                var blockBytes = Convert.FromBase64String(inputString.Substring(blockSize * blockIndex, blockSize));
                resultStringBytes.AddRange(RsaDecrypt(blockBytes, privateKeyPem));
            }

            return Encoding.UTF32.GetString((byte[])resultStringBytes.ToArray(typeof(byte)));
        }
        
        public static byte[] GetSha1Hash(byte[] input)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(input);
            }
        }

        public static byte[] GetSha256Hash(byte[] input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(input);
            }
        }

        public static byte[] GetSha384Hash(byte[] input)
        {
            using (SHA384 sha384 = SHA384.Create())
            {
                return sha384.ComputeHash(input);
            }
        }

        public static byte[] GetSha512Hash(byte[] input)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                return sha512.ComputeHash(input);
            }
        }

        public static byte[] GetMd5Hash(byte[] input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return md5Hash.ComputeHash(input);
            }
        }

        public static string BytesToHex(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
    }
}
