/*
 * Defines the IEC 60870-5-104 device as a configuration object. It fixes the 104-specific protocol
 * defaults for its generic IEC 60870 primary base. It also exposes connection, link-timer, window,
 * SSL and command settings as permission-guarded properties backed by private fields. Range limits
 * are declared with validation attributes rather than checked in the setters, so every setter here
 * just stores the value. A runtime counterpart comes from GetRuntimeInstanceImpl through
 * MonRuntimeFactory, and GetKnownPrototype wraps this device in a MonIEC104PrimaryDevicePrototype.
 */
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Devices.IEC60870.CS104
{
    #region Metadata

    /// <summary>
    /// Closes the generic base by binding the group, prototype, sub-device and runtime types. The
    /// metadata attribute names the property set and order that MonDeviceMetadata uses for this
    /// type.
    /// </summary>
    [DisplayName("IEC 60870-5-104")]
    [MonObjectMetadata(typeof(MonDeviceMetadata), "Iec104PrimaryProperties", "FullIec60870PPropertiesOrder")]
    public sealed class MonIEC104PrimaryDevice :
        MonIEC60870PrimaryDevice<IMonDeviceGroup,
        MonIEC104PrimaryDevicePrototype,
        IMonIEC104SubDevice,
        IMonRuntimeIEC104PrimaryDevice>,
        IMonIEC104PrimaryDevice
    {
        /// <summary>
        /// Passes the context and options straight to the base. The field initializers below run
        /// before that base call, so the defaults are already set when the base constructor
        /// executes.
        /// </summary>
        protected MonIEC104PrimaryDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Builds the device from an id, a stamp and existing sub-devices, and also passes straight
        /// to the base.
        /// </summary>
        protected MonIEC104PrimaryDevice(MonTextId id, MonObjectStamp stamp, IMonIEC104SubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        public override MonIEC104PrimaryDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Builds a fresh prototype bound to this device and the given settings on every call,
            // with nothing cached.
            return new MonIEC104PrimaryDevicePrototype(this, settings);
        }

        /// <summary>
        /// Allocates a new one-element array on each read, so a caller that alters it cannot change
        /// what later callers see.
        /// </summary>
        public override Type[] SubDeviceTypes => new[] { typeof(MonIEC104SubDevice) };

        #endregion

        #region Defaults

        /// <summary>
        /// In IEC 104 the APDU length field allows at most 253 octets, and 4 of them are the
        /// control field, which leaves 249 octets for the ASDU.
        /// </summary>
        public const int DEFAULT_104_MAX_ASDU_SIZE = 249;

        /// <summary>
        /// IEC 104 fixes COT at two octets and IOA at three. Sealing these overrides keeps those
        /// sizes for this type.
        /// </summary>
        protected override sealed MonSizeOfCOT DefaultSizeOfCOT => MonSizeOfCOT.TwoOctets;

        protected override sealed MonSizeOfIOA DefaultSizeOfIOA => MonSizeOfIOA.ThreeOctets;

        protected override sealed int DefaultMaxASDUSize => DEFAULT_104_MAX_ASDU_SIZE;

        /// <summary>
        /// Reads default to off through IEC104_DEFAULT_ENABLE_READS, which is declared with the
        /// command settings below.
        /// </summary>
        protected override sealed bool DefaultEnableReads => IEC104_DEFAULT_ENABLE_READS;

        #endregion

        #region Connection Settings

        /// <summary>
        /// Loopback default, so a new device points at the local machine until Host is set.
        /// </summary>
        public const string DEFAULT_HOST = "127.0.0.1";
        /// <summary>
        /// Each backing field names its property with nameof in MonAspectSettings, so the compiler
        /// checks the link if the property is renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Host) })]
        private string _host = DEFAULT_HOST;

        /// <summary>
        /// 2404 is the TCP port registered for IEC 60870-5-104.
        /// </summary>
        public const ushort DEFAULT_PORT = 2404;
        [MonAspectSettings(RelatedProperties = new[] { nameof(Port) })]
        private ushort _port = DEFAULT_PORT;

        /// <summary>
        /// All four timer defaults (10, 15, 10, 20) lie inside the MIN_T and MAX_T bounds of 1 and
        /// 60 that the timer properties validate against.
        /// </summary>
        public const int DEFAULT_T0 = 10;
        [MonAspectSettings(RelatedProperties = new[] { nameof(T0) })]
        private int _t0 = DEFAULT_T0;

        public const int DEFAULT_T1 = 15;
        [MonAspectSettings(RelatedProperties = new[] { nameof(T1) })]
        private int _t1 = DEFAULT_T1;

        public const int DEFAULT_T2 = 10;
        [MonAspectSettings(RelatedProperties = new[] { nameof(T2) })]
        private int _t2 = DEFAULT_T2;

        public const int DEFAULT_T3 = 20;
        [MonAspectSettings(RelatedProperties = new[] { nameof(T3) })]
        private int _t3 = DEFAULT_T3;

        /// <summary>
        /// K = 12 and W = 8 keep W at two thirds of K (12 × 2 / 3 = 8), the upper limit IEC 104
        /// recommends for W.
        /// </summary>
        public const int DEFAULT_K = 12;
        [MonAspectSettings(RelatedProperties = new[] { nameof(K) })]
        private int _k = DEFAULT_K;

        public const int DEFAULT_W = 8;
        [MonAspectSettings(RelatedProperties = new[] { nameof(W) })]
        private int _w = DEFAULT_W;

        /// <summary>
        /// SSL is off by default, with OS verification preselected for when it is switched on.
        /// </summary>
        public const bool DEFAULT_USE_SSL = false;
        [MonAspectSettings(RelatedProperties = new[] { nameof(UseSsl) })]
        private bool _useSsl = DEFAULT_USE_SSL;

        public const MonSslVerificationMode DEFAULT_SSL_VERIFICATION_MODE = MonSslVerificationMode.VerifyByOs;
        [MonAspectSettings(RelatedProperties = new[] { nameof(SslVerificationMode) })]
        private MonSslVerificationMode _sslVerificationMode = DEFAULT_SSL_VERIFICATION_MODE;

        /// <summary>
        /// Both certificate bundles start null, so there is no custom CA and no client certificate
        /// until one is assigned.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(CustomCaCertificate) })]
        private MonX509Bundle _customCaCertificate = null;
        [MonAspectSettings(RelatedProperties = new[] { nameof(ClientCertificate) })]
        private MonX509Bundle _clientCertificate = null;

        #endregion

        #region Commands Settings

        /// <summary>
        /// DefaultEnableReads above uses this. Because it is a const, its value is inlined at each
        /// use.
        /// </summary>
        public const bool IEC104_DEFAULT_ENABLE_READS = false;

        /// <summary>
        /// Typed with MonModbusOperationMode from the Modbus namespace, with Master as the default.
        /// </summary>
        public const MonModbusOperationMode DEFAULT_OPERATION_MODE = MonModbusOperationMode.Master;
        [MonAspectSettings(RelatedProperties = new[] { nameof(OperationMode) })]
        private MonModbusOperationMode _operationMode = DEFAULT_OPERATION_MODE;

        public const MonWriteHandlingType DEFAULT_WRITE_HANDLING = MonWriteHandlingType.Immediately;
        [MonAspectSettings(RelatedProperties = new[] { nameof(WriteHandling) })]
        private MonWriteHandlingType _writeHandling = DEFAULT_WRITE_HANDLING;

        #endregion

        #region Connection

        public const string HOST_DISPLAY_NAME = "Host";
        public const string PORT_DISPLAY_NAME = "Port";
        /// <summary>
        /// These bounds are passed as Second to the greater-than and less-than validation
        /// attributes on T0 to T3.
        /// </summary>
        public const int MIN_T = 1;
        public const int MAX_T = 60;
        public const string T0_DISPLAY_NAME = "T0";
        public const string T1_DISPLAY_NAME = "T1";
        public const string T2_DISPLAY_NAME = "T2";
        public const string T3_DISPLAY_NAME = "T3";
        /// <summary>
        /// These bounds play the same role for K and W. 65535 is the largest ushort value.
        /// </summary>
        public const int MIN_K_W = 1;
        public const int MAX_K_W = 65535;
        public const string K_DISPLAY_NAME = "K";
        public const string W_DISPLAY_NAME = "W";

        public const string USE_SSL_DISPLAY_NAME = "Use SSL";
        public const string SSL_VERIFICATION_MODE_DISPLAY_NAME = "SSL Verification Mode";
        public const string CUSTOM_CA_CERTIFICATE_DISPLAY_NAME = "Custom CA Certificate";
        public const string CLIENT_CERTIFICATE_DISPLAY_NAME = "Client Certificate";
        #endregion

        #region Commands

        public const string OPERATION_MODE_DISPLAY_NAME = "Operation mode";
        public const string WRITE_HANDLING_DISPLAY_NAME = "Write handling";

        #endregion

        #region Connection Settings

        /// <summary>
        /// This override exists only to attach this type's permission, category and display
        /// attributes. Get and set both go to the base, so the value is stored there.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [Category("General")]
        [MonSubCategory("Link")]
		[DisplayName("Recv. Timeout (ms)")]
        public override int RequestTimeout { get => base.RequestTimeout; set => base.RequestTimeout = value; }

        protected override IMonRuntimeIEC104PrimaryDevice GetRuntimeInstanceImpl()
        {
            // The generic arguments pick the runtime interface and this concrete type, and the
            // device itself is the factory's only argument.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeIEC104PrimaryDevice, MonIEC104PrimaryDevice>(this);
        }

        /// <summary>
        /// MonHostValidation is the only check on Host. The setter stores whatever it is given.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(HOST_DISPLAY_NAME)]
        [MonHostValidation]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Host
        {
            set => _host = value;
            get => _host;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(PORT_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public ushort Port
        {
            set => _port = value;
            get => _port;
        }

        /// <summary>
        /// T0 to T3 share one pattern: a range from MIN_T to MAX_T declared by attributes, and a
        /// plain field store on set.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(T0_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(T0), Second = MIN_T)]
		[MonIntLessThanValidation(FieldName = nameof(T0), Second = MAX_T)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int T0
		{
            set => _t0 = value;
            get => _t0;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(T1_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(T1), Second = MIN_T)]
		[MonIntLessThanValidation(FieldName = nameof(T1), Second = MAX_T)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int T1
		{
            set => _t1 = value;
            get => _t1;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
		[DisplayName(T2_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(T2), Second = MIN_T)]
		[MonIntLessThanValidation(FieldName = nameof(T2), Second = MAX_T)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int T2
		{
            set => _t2 = value;
            get => _t2;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(T3_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(T3), Second = MIN_T)]
		[MonIntLessThanValidation(FieldName = nameof(T3), Second = MAX_T)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int T3
		{
            set => _t3 = value;
            get => _t3;
        }

        /// <summary>
        /// K and W are validated against MIN_K_W and MAX_K_W through the same pair of attributes.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
		[DisplayName(K_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(K), Second = MIN_K_W)]
		[MonIntLessThanValidation(FieldName = nameof(K), Second = MAX_K_W)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int K
        {
            set => _k = value;
            get => _k;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
		[DisplayName(W_DISPLAY_NAME)]
		[MonIntGreaterThanValidation(FieldName = nameof(W), Second = MIN_K_W)]
		[MonIntLessThanValidation(FieldName = nameof(W), Second = MAX_K_W)]
        [Category("General")]
        [MonSubCategory("Link")]
        public int W
		{
            set => _w = value;
            get => _w;
        }

        /// <summary>
        /// The SSL and command properties use MonCallerAccess with IsAllowed set to true, while the
        /// connection properties above use the bare attribute.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(USE_SSL_DISPLAY_NAME)]
        [Category("SSL")]
        public bool UseSsl
        {
            get => _useSsl;
            set => _useSsl = value;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(SSL_VERIFICATION_MODE_DISPLAY_NAME)]
        [Category("SSL")]
        public MonSslVerificationMode SslVerificationMode
        {
            get => _sslVerificationMode;
            set => _sslVerificationMode = value;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(CUSTOM_CA_CERTIFICATE_DISPLAY_NAME)]
        [Category("SSL")]
        public MonX509Bundle CustomCaCertificate
        {
            get => _customCaCertificate;
            set => _customCaCertificate = value;
        }

        /// <summary>
        /// Unlike CustomCaCertificate, this bundle is checked by MonX509BundlePrivateKeyValidation.
        /// Transactions write it through MonX509BundleHidePrivateKeyInterceptor, and it is
        /// serialized for clients by MonX509BundleHidePrivateKeyJsonConverter, while the getter and
        /// setter still hold the full bundle.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(CLIENT_CERTIFICATE_DISPLAY_NAME)]
        [MonX509BundlePrivateKeyValidation]
        [Category("SSL")]
        [MonTransactionSettings(WriteInterceptor = typeof(MonX509BundleHidePrivateKeyInterceptor))]
        [MonJsonMemberSettings(ClientConverter = typeof(MonX509BundleHidePrivateKeyJsonConverter))]
        public MonX509Bundle ClientCertificate
        {
            get => _clientCertificate;
            set => _clientCertificate = value;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Carries no Category attribute, unlike the connection and SSL settings.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(OPERATION_MODE_DISPLAY_NAME)]
        public MonModbusOperationMode OperationMode
        {
            get => _operationMode;
            set => _operationMode = value;
        }

        /// <summary>
        /// Defaults to Immediately through DEFAULT_WRITE_HANDLING.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(WRITE_HANDLING_DISPLAY_NAME)]
        public MonWriteHandlingType WriteHandling
        {
            get => _writeHandling;
            set => _writeHandling = value;
        }
        #endregion
    }
}
