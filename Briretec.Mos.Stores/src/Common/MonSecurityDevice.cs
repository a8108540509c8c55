using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    ///     Provides the base uses with full authentication capabilities.
    /// </summary>
    /// <typeparam name="TPrototype">
    ///     The type of the prototype.
    /// </typeparam>
    /// <typeparam name="TAddress">
    ///     The type of the address.
    /// </typeparam>
    /// <seealso cref="MonCapacityDevice{IMonDeviceGroup, IMonRuntimeDeviceBase, TPrototype, MonSubDeviceCollection, IMonSubDevice, TAddress}" />
    /// <seealso cref="IMonSecurityDevice" />
    /// <seealso cref="IMonCommonSecurityDevice" />
    /// <seealso cref="IMonCommonSecurityPlugin" />
    [Obsolete("Don't use. Legacy. Used for backward compatibility.")]
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "SecurityConnectorProperties")]
    public abstract class MonSecurityDevice<TPrototype, TAddress>
        : MonCapacityDevice<IMonDeviceGroup, IMonRuntimeDeviceBase, TPrototype,
                MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>, IMonSubDevice,
                TAddress>,
            IMonSecurityDevice,
            IMonCommonSecurityDevice
        where TPrototype : IMonSecurityDevicePrototype
        where TAddress : IMonDataAddressBase
    {
        /// <summary>
        ///     Use Credentials
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "UseCredentials" })]
        private bool _useCredentials;

        /// <summary>
        ///     Username
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "Username" })]
        private string _username = "superuser";

        /// <summary>
        ///     Use SSL
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "UseSsl" })]
        private bool _useSsl;

        /// <summary>
        ///     Password
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "Password" })]
        private string _password = "";

        /// <summary>
        ///     Server certificate
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "CustomCaCertificate" })]
        private MonX509Bundle _serverCertificate;

        /// <summary>
        ///     SSL verification mode
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "SslVerificationMode" })]
        private MonSslVerificationMode _sslVerificationMode;

        /// <summary>
        ///     Used to create a dynamically mapped device.
        ///     Secondary constructor to the Data Store Object.
        ///     Only available for a dynamically mapped object.
        ///     This constructor is intended for use only by the Mos Framework
        ///     and should never be call directly by any other usage.
        ///     Construction in any other usage will result in this object
        ///     not being constructed correctly.
        /// </summary>
        /// <param name="context">Context of the object to be created.</param>
        /// <param name="id">TextId of the object to be created.</param>
        /// <param name="options">A combination of options used to create the object.</param>
        protected MonSecurityDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            //  Nothing to do here
        }

        /// <summary>
        ///     Create a static buffer object for
        ///     this specific object instance.
        /// </summary>
        /// <param name="id">TextId of the object to be created.</param>
        /// <param name="stamp">Object Stamp of the object.</param>
        /// <param name="subDevices">All SubDevices of the object.</param>
        protected MonSecurityDevice(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
            //  Nothing to do here
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Username")]
        [MonBlankValidation(FieldName = "Username")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Username")]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public string Username
        {
            // The field starts as "superuser", so a new device reports that name until it is
            // changed.
            get => _username;
            // The setter stores the value as given. The blank and leading or trailing space checks
            // are declared by the attributes on this property, so they are not repeated here.
            set => _username = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use credentials].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use credentials]; otherwise, <c>false</c>.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Use Credentials")]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public bool UseCredentials
        {
            // This defaults to false. The user name and password are kept whatever this flag says,
            // so turning it off does not clear them.
            get => _useCredentials;
            // The "UseCredentials" string in the field's aspect settings must match this property
            // name.
            set => _useCredentials = value;
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Password")]
        [MonTransactionSettings(Hide = true)]
        [MonJsonMemberSettings(IgnoreSerializationForClient = true)]
        [JsonConverter(typeof(MonXorEncryptJsonConverter))]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public string Password
        {
            // The getter returns the field as it is, and the field starts as an empty string, so
            // it is never null unless a caller assigns null. No blank check is declared here, so
            // an empty password is accepted.
            get => _password;
            // This stays a plain assignment, because the attributes above handle exposure: the
            // value is hidden from transactions, left out of JSON sent to clients, and written
            // through MonXorEncryptJsonConverter. Renaming the property or dropping those
            // attributes changes how the password is stored and shown.
            set => _password = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use SSL].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use SSL]; otherwise, <c>false</c>.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Use SSL")]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public bool UseSsl
        {
            // This defaults to false. The certificate and verification mode are still kept when
            // SSL is off.
            get => _useSsl;
            // The "UseSsl" string in the field's aspect settings must match this property name.
            set => _useSsl = value;
        }

        /// <summary>
        /// Gets or sets the server certificate.
        /// </summary>
        /// <value>
        /// The server certificate.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Custom CA Certificate")]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public MonX509Bundle CustomCaCertificate
        {
            // The backing field is named _serverCertificate, but its aspect settings point at
            // "CustomCaCertificate". Renaming this property means updating that string too. The
            // value is null until a bundle is assigned.
            get => _serverCertificate;
            // Null is stored as given and clears the custom certificate.
            set => _serverCertificate = value;
        }

        /// <summary>
        /// Gets or sets the ssl verification mode.
        /// </summary>
        /// <value>
        /// The ssl verification mode.
        /// </value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("SSL Verification Mode")]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public MonSslVerificationMode SslVerificationMode
        {
            // Until the property is set, this returns the default value of MonSslVerificationMode,
            // the member equal to zero.
            get => _sslVerificationMode;
            // The setter does not compare this value with UseSsl, so a mode can be stored while
            // SSL is off.
            set => _sslVerificationMode = value;
        }
    }
}
