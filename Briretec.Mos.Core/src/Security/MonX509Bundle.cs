using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// Container class that makes it possible to serialize X509Certificate2
    /// </summary>
    public sealed class MonX509Bundle
    {
        //for creating an instance, use Public/Private static methods
        public static MonX509Bundle CreatePublic(X509Certificate2 certificate)
        {
            // Exports only the public certificate, so the rebuilt certificate has no private key.
            return new MonX509Bundle(
                certificate.Export(X509ContentType.Cert),
                null,
                X509KeyStorageFlags.DefaultKeySet);
        }
        
        /// <summary>
        /// Exports a PFX with the private key under the password and stores the password to reopen
        /// it.
        /// </summary>
        public static MonX509Bundle CreatePrivate(X509Certificate2 certificate, string password)
        {
            // Exportable lets a Copy or serialized bundle export the private key again.
            return new MonX509Bundle(
                certificate.Export(X509ContentType.Pfx, password),
                password,
                X509KeyStorageFlags.Exportable);
        }

        /// <param name="rawData">To reconstruct the certificate with its public/private keys, a raw data is required</param>
        [JsonConstructor]
        private MonX509Bundle(byte[] rawData, string password, X509KeyStorageFlags flags)
        {
            // Null raw data is rejected before the certificate is built.
            if (rawData == null)
            {
                throw new ArgumentNullException("rawData");
            }
            
            Flags = flags;
            Password = password;
            RawData = rawData;

            // Rebuilt from the raw bytes here, so deserialization restores Certificate even though
            // it is not serialized.
            Certificate = new X509Certificate2(rawData, password, flags);
        }

        /// <summary>
        /// Builds a new certificate from the same raw data, password and flags.
        /// </summary>
        public MonX509Bundle Copy()
        {
            return new MonX509Bundle(RawData, Password, Flags);
        }

        public X509KeyStorageFlags Flags { get; private set; }
        /// <summary>
        /// Serialized together with RawData, because a private bundle cannot be reopened without
        /// it.
        /// </summary>
        public string Password { get; private set; }
                
        [JsonIgnore] //Use the RawData instead
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// Serialized form of the certificate and the source from which Copy and deserialization
        /// rebuild it.
        /// </summary>
        public byte[] RawData { get; private set; }
    }
}
