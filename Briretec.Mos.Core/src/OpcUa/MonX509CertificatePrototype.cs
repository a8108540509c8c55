/*
 * Snapshots a certificate's raw bytes and trust flag so the certificate can be stored and rebuilt.
 * Rebuilding goes through the owner, not through a constructor.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.OpcUa
{
    public sealed class MonX509CertificatePrototype : MonObjectPrototype<IMonX509CertificateOwner, MonX509Certificate, MonThumbprintId>
    {
        internal MonX509CertificatePrototype([NotNull] MonX509Certificate original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.RawData = original.RawData;
            this.IsTrusted = original.IsTrusted;
        }

        [JsonConstructor]
        private MonX509CertificatePrototype(MonThumbprintId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, byte[] rawData, bool isTrusted) : base(originalId, childPrototypes, settings)
        {
            this.RawData = rawData;
            this.IsTrusted = isTrusted;
        }

        /// <summary>
        /// newId is not passed on; the owner builds the certificate from RawData and IsTrusted. An
        /// owner that does not implement IMonX509CertificateOwnerInternal makes the cast throw
        /// InvalidCastException.
        /// </summary>
        protected override MonX509Certificate CreateObject(IMonX509CertificateOwner owner, MonThumbprintId newId, MonInstanceOptions options)
        {
            return ((IMonX509CertificateOwnerInternal)owner).AddCertificateInternal(this.RawData, this.IsTrusted, options);
        }

        public byte[] RawData { get; private set; }
        public bool IsTrusted { get; private set; }
    }
}
