/*
 * Represents one X.509 certificate, identified by its thumbprint, whose parent may be a device or
 * an OPC UA manager. Both constructors pass a parsed certificate to InitializeFromCert, which
 * fills every read-only property. Only RawData and IsTrusted lack JsonIgnore, so the other fields
 * are rebuilt from the bytes on load. The object hands out prototypes that hold its bytes and
 * trust flag, and a MonRuntimeX509Certificate as its runtime view. Changing IsTrusted needs extra
 * permissions that depend on the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// Cryptographic certificate class to use with OPC UA manager.
    /// </summary>
    public sealed class MonX509Certificate : MonTrackingObject<MonThumbprintId, IMonX509CertificateOwner, IMonRuntimeObject, MonX509CertificatePrototype>, IMonIndexInfoProvider
    {
        /// <summary>
        /// Backing fields for the properties below; only InitializeFromCert sets them.
        /// </summary>
        private byte[] _rawData;
        private DateTime _validFrom;
        private DateTime _validTo;
        private string _name;
        private string _dns;
        private string _uri;
        private string _thumbprint;

        /// <summary>
        /// Reads the validity dates, simple name, DNS name, URL name, thumbprint and DER bytes from
        /// cert; the false argument takes the names from the subject, not the issuer.
        /// </summary>
        private void InitializeFromCert(X509Certificate2 cert)
        {
            this.ValidFrom = cert.NotBefore;
            this.ValidTo = cert.NotAfter;
            this.Name = cert.GetNameInfo(X509NameType.SimpleName, false);
            this.Dns = cert.GetNameInfo(X509NameType.DnsName, false);
            this.Uri = cert.GetNameInfo(X509NameType.UrlName, false);
            this.Thumbprint = cert.Thumbprint;
            this.RawData = cert.RawData;
        }

        /// <summary>
        /// Changes in child items are not handled here; any such notice throws
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) => throw new NotSupportedException();
        public override MonX509CertificatePrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonX509CertificatePrototype(this, settings);
        /// <summary>
        /// For example, a certificate named Plant whose ID text is A1B2 gives Plant[A1B2].
        /// </summary>
        public override string ToString() => this.Name + "[" + this.ID + "]";

        protected override void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, MemberInfo memberInfo)
        {
            base.GetDynamicPermissionsCore(dynamicPermissions, memberInfo);
            // Only the IsTrusted member gets extra permissions; other members keep just the base
            // ones.
            if (memberInfo.Name != nameof(IsTrusted))
                return;
            // The extra permission depends on the parent: a device adds device update rights, an
            // OPC UA manager adds trust or reject rights, and any other parent adds nothing.
            switch (Parent)
            {
                case IMonDeviceBase _:
                    dynamicPermissions.Add(MonDevicePermissions.UpdateDevice);
                    break;
                case MonOpcUaManager _:
                    dynamicPermissions.Add(MonOpcUaPermissions.TrustRejectCertificate);
                    break;
            }
        }

        /// <summary>
        /// Each call builds a new runtime wrapper, which parses its own X509Certificate2 from
        /// RawData.
        /// </summary>
        protected override IMonRuntimeObject GetRuntimeInstanceImpl() => new MonRuntimeX509Certificate(this);

        /// <summary>
        /// Keeps the index the certificate has in each collection that holds it.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);

        /// <summary>
        /// A certificate is named by its thumbprint; the other fields are read from cert.
        /// </summary>
        internal MonX509Certificate(IMonContext context, [NotNull] X509Certificate2 cert, bool isTrusted, MonInstanceOptions options)
            : base(context, new MonThumbprintId(cert.Thumbprint), options)
        {
            // The same cert gives both the ID passed to the base and the Thumbprint property, so
            // the two agree.
            InitializeFromCert(cert);
            IsTrusted = isTrusted;
        }

        /// <summary>
        /// Json.NET restores a certificate from its stored RawData; IsTrusted is set afterwards
        /// through its setter.
        /// </summary>
        [JsonConstructor]
        private MonX509Certificate(MonThumbprintId id, MonObjectStamp stamp, byte[] rawData)
            : base(id, stamp)
        {
            // RawData must hold bytes that X509Certificate2 can parse; otherwise its constructor
            // throws and the object is not restored.
            InitializeFromCert(new X509Certificate2(rawData));
        }

        #region Properties

        /// <summary>
        /// The only certificate field kept in JSON; the others are marked JsonIgnore and derived
        /// from it again.
        /// </summary>
        public byte[] RawData
        {
            get => this._rawData;
            private set => this._rawData = value;
        }

        [JsonIgnore]
        public DateTime ValidFrom
        {
            get => this._validFrom;
            private set => this._validFrom = value;
        }

        [JsonIgnore]
        public DateTime ValidTo
        {
            get => this._validTo;
            private set => this._validTo = value;
        }

        [JsonIgnore]
        public string Name
        {
            get => this._name;
            private set => this._name = value;
        }

        [JsonIgnore]
        public string Dns
        {
            get => this._dns;
            private set => this._dns = value;
        }

        [JsonIgnore]
        public string Uri
        {
            get => this._uri;
            private set => this._uri = value;
        }

        [JsonIgnore]
        public string Thumbprint
        {
            get => this._thumbprint;
            private set => this._thumbprint = value;
        }

        /// <summary>
        /// Marked as a dynamic permission, so the rights checked for changing it come from
        /// GetDynamicPermissionsCore.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(IsDynamic = true)]
        [DisplayName("Certificate trusted")]
        public bool IsTrusted
        {
            get => this._isTrusted;
            set => this._isTrusted = value;
        }

        /// <summary>
        /// Private storage for IsTrusted; its aspect settings name IsTrusted as the related
        /// property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(IsTrusted) })]
        private bool _isTrusted { get; set; }

        #endregion //Properties
    }
}
