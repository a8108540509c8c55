/*
 * Wraps an X.509 certificate together with the exported bytes, password and key storage flags
 * needed to rebuild it, so the bundle can round-trip through Newtonsoft.Json. The factories export
 * either the public certificate alone or a password-protected PFX with the private key. The
 * private constructor, used by both factories, the JSON deserializer and Copy, reloads a live
 * X509Certificate2 from those three values.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public sealed class MonX509Bundle
    {
        #region STATIC METHODS

        public static MonX509Bundle CreatePublic(X509Certificate2 certificate)
        {
            return new MonX509Bundle(certificate.Export(X509ContentType.Cert), null, X509KeyStorageFlags.DefaultKeySet);
        }

        public static MonX509Bundle CreatePrivate(X509Certificate2 certificate, string password)
        {
            return new MonX509Bundle(certificate.Export(X509ContentType.Pfx, password), password, X509KeyStorageFlags.Exportable);
        }

        #endregion

        #region CONSTRUCTORS

        [JsonConstructor]
        private MonX509Bundle(byte[] rawData, string password, X509KeyStorageFlags flags)
        {
            if (rawData == null)
            {
                throw new ArgumentNullException(nameof(rawData));
            }

            Flags = flags;
            Password = password;
            RawData = rawData;

            // Loading happens here, so bad bytes or a wrong password fail at construction or
            // deserialization, not on first use.
            Certificate = new X509Certificate2(rawData, password, flags);
        }

        #endregion

        #region PUBLIC PROPERTIES

        public X509KeyStorageFlags Flags { get; }

        public string Password { get; }

        /// <summary>
        /// Not serialized because the constructor rebuilds it from RawData, Password and Flags.
        /// </summary>
        [JsonIgnore]
        public X509Certificate2 Certificate { get; }

        public byte[] RawData { get; }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Produces a separate certificate instance but passes the same RawData array reference.
        /// </summary>
        public MonX509Bundle Copy()
        {
            return new MonX509Bundle(RawData, Password, Flags);
        }

        #endregion
    }
}
