using System.ComponentModel;
using System.Security;
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.Rest;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The metadata key names the property set that is shown for derived stores. The category and
    /// subcategory attributes on each property group the fields within that set.
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "SslStoreProviderGeneric2Properties")]
    public abstract class MonSslStoreProvider<TRuntime, TPrototype> : MonStoreProvider<TRuntime, TPrototype>, IMonRemoteStoreProvider
        where TRuntime : IMonRuntimeObject
        where TPrototype : IMonRemoteStoreProviderPrototype
    {


        #region Public Fields
        /// <summary>
        /// The default use credentials value
        /// </summary>
        public const bool DEFAULT_USE_CREDENTIALS = false;

        /// <summary>
        /// The default password
        /// </summary>
        public const string DEFAULT_PASSWORD = "";

        /// <summary>
        /// The default Ssl enabled
        /// </summary>
        public const bool DEFAULT_USE_SSL = false;

        /// <summary>
        /// The default SSL verification mode
        /// </summary>
        public const MonSslVerificationMode DEFAULT_SSL_VERIFICATION_MODE = MonSslVerificationMode.AcceptAny;

        /// <summary>
        /// The username display name
        /// </summary>
        public const string USERNAME_DISPLAY_NAME = "Username";

        /// <summary>
        /// The use credential display name
        /// </summary>
        public const string USE_CREDENTIALS_DISPLAY_NAME = "Use Credentials";

        /// <summary>
        /// The use SSL display name.
        /// </summary>
        public const string USE_SSL_DISPLAY_NAME = "Use SSL";

        /// <summary>
        /// The SSL Certificate display name.
        /// </summary>
        public const string CUSTOM_CA_CERTIFICATE_DISPLAY_NAME = "Custom CA Certificate";

        /// <summary>
        /// The password display name
        /// </summary>
        public const string PASSWORD_DISPLAY_NAME = "Password";

        /// <summary>
        /// Used to automatically adjust, accept, or reject SSL errors.
        /// </summary>
        public const string SSL_VERIFICATION_MODE_DISPLAY_NAME = "SSL Verification Mode";

        /// <summary>
        /// Defines the timeout for rest connections
        /// </summary>
        public const string REQUEST_TIMEOUT_DISPLAY_NAME = "Request Timeout (ms)";

        /// <summary>
        /// The default request timeout (30s).
        /// </summary>
        public const int DEFAULT_REQUEST_TIMEOUT = 30000;

        /// <summary>
        /// The minimum request timeout (1s).
        /// </summary>
        public const int MIN_REQUEST_TIMEOUT = 1000;

        /// <summary>
        /// The maximum request timeout (15m).
        /// </summary>
        public const int MAX_REQUEST_TIMEOUT = 900000;
        #endregion

        #region Abstract Protected Methods
        /// <summary>
        /// Gets the default username for remote store authentication.
        /// </summary>
        /// <value>The default username.</value>
        protected abstract string DefaultUsername { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MonSslStoreProvider{TRuntime, TPrototype}"/> class
        /// and sets <see cref="Username"/> to <see cref="DefaultUsername"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="id">The id.</param>
        /// <param name="options">The options.</param>
        protected MonSslStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            // DefaultUsername is abstract and read here, in the base constructor, so a derived
            // override runs before the derived constructor body. It must not depend on fields that
            // the derived constructor sets. Field initializers have already run by this point.
            this.Username = this.DefaultUsername;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonSslStoreProvider{TRuntime,
        /// TPrototype}"/> class to provide <see cref="IMonRemoteStoreProvider"/>
        /// implementation.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="stamp">The stamp.</param>
        protected MonSslStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }
        #endregion

        #region Configurable Properties
        /// <summary>
        /// Gets or sets the username that will access the remote store provider.
        /// </summary>
        /// <value>The username.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.USERNAME_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [MonBlankValidation(FieldName = MonSslStoreProvider<TRuntime, TPrototype>.USERNAME_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = MonSslStoreProvider<TRuntime, TPrototype>.USERNAME_DISPLAY_NAME)]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public string Username
        {
            // Username must not be blank and must not begin or end with a space. Both rules are
            // enforced by the validation attributes, not by this accessor.
            get => _username;
            set => _username = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should supply credentials with all requests.
        /// </summary>
        /// <value><c>true</c> if <see cref="Username"/> and <see cref="Password"/> will be supplied with all requests; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.USE_CREDENTIALS_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public bool UseCredentials
        {
            // This flag only records the setting. Whether credentials go out with requests depends
            // on code that reads it.
            get => _useCredentials;
            set => _useCredentials = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use transport layer security.
        /// </summary>
        /// <value><c>true</c> to use SSL; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.USE_SSL_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public bool UseSsl
        {
            // This flag only records the setting. The connection code decides how to use it.
            get => _useSsl;
            set => _useSsl = value;
        }

        /// <summary>
        /// Gets or sets the custom CA certificate used to validate incoming
        /// server certificates.
        /// </summary>
        /// <value>The custom ca certificate.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.CUSTOM_CA_CERTIFICATE_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public MonX509Bundle CustomCaCertificate
        {
            // This property returns the bundle instance held in the field. A null value means no
            // custom CA bundle is set.
            get => _serverCertificate;
            set => _serverCertificate = value;
        }

        /// <summary>
        /// Gets or sets the password that will access the remote store provider.
        /// </summary>
        /// <value>The password.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.PASSWORD_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [MonTransactionSettings(Hide = true)]
        [MonJsonMemberSettings(IgnoreSerializationForClient = true)]
        [Newtonsoft.Json.JsonConverter(typeof(Briretec.Mos.Core.Json.MonXorEncryptJsonConverter))]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public string Password
        {
            // Password is hidden from transaction settings and left out of serialization for
            // clients. The JSON converter on the property controls how it is written to and read
            // from JSON. The default is an empty string, not null.
            get => _password;
            set => _password = value;
        }

        /// <summary>
        /// Used to automatically adjust, accept, or reject SSL errors.
        /// </summary>
        /// <value>The SSL verification mode.</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.SSL_VERIFICATION_MODE_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Security")]
        [MonSubCategory("SSL")]
        public virtual MonSslVerificationMode SslVerificationMode
        {
            // The property is virtual, so derived stores may override it. An override that
            // bypasses this field also bypasses the aspect settings attached to the field.
            get => _sslVerificationMode;
            set => _sslVerificationMode = value;
        }

        /// <summary>
        /// Gets or sets the number of milliseconds to wait for a response from the remote server.
        /// </summary>
        /// <value>The request timeout (in milliseconds).</value>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MonSslStoreProvider<TRuntime, TPrototype>.REQUEST_TIMEOUT_DISPLAY_NAME)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [MonIntGreaterThanValidation(FieldName = MonSslStoreProvider<TRuntime, TPrototype>.REQUEST_TIMEOUT_DISPLAY_NAME, Second = MonSslStoreProvider<TRuntime, TPrototype>.MIN_REQUEST_TIMEOUT)]
        [MonIntLessThanValidation(FieldName = MonSslStoreProvider<TRuntime, TPrototype>.REQUEST_TIMEOUT_DISPLAY_NAME, Second = MonSslStoreProvider<TRuntime, TPrototype>.MAX_REQUEST_TIMEOUT)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public int RequestTimeout
        {
            // The accepted range comes from MIN_REQUEST_TIMEOUT and MAX_REQUEST_TIMEOUT, 1000 to
            // 900000 ms, which is 1 s to 15 min. The default of 30000 ms lies inside it. The
            // validation attributes carry the check, and this setter stores any value.
            get => _requestTimeout;
            set => _requestTimeout = value;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The aspect settings tie each backing field to its public property by nameof. Every
        /// configurable property needs a matching entry, or the aspect will not relate the field to
        /// the property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Username) })]
        private string _username;

        /// <summary>
        /// Credentials are off by default, so Username and Password are stored but not sent until
        /// this is enabled.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(UseCredentials) })]
        private bool _useCredentials = MonSslStoreProvider<TRuntime, TPrototype>.DEFAULT_USE_CREDENTIALS;

        /// <summary>
        /// SSL is off by default. CustomCaCertificate and SslVerificationMode stay stored even
        /// while this is false.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(UseSsl) })]
        private bool _useSsl = MonSslStoreProvider<TRuntime, TPrototype>.DEFAULT_USE_SSL;

        /// <summary>
        /// This field's name differs from its property, CustomCaCertificate. The aspect settings
        /// use nameof, so that link survives renames. It starts as null, meaning no custom CA
        /// bundle is configured.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(CustomCaCertificate) })]
        private MonX509Bundle _serverCertificate = null;

        /// <summary>
        /// The field is linked to Password through nameof. Renaming the property keeps this link
        /// compiling, and renaming the field alone leaves it intact.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Password) })]
        private string _password = MonSslStoreProvider<TRuntime, TPrototype>.DEFAULT_PASSWORD;

        /// <summary>
        /// The default comes from DEFAULT_SSL_VERIFICATION_MODE, so changing that constant changes
        /// the starting mode for every derived store.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(SslVerificationMode) })]
        private MonSslVerificationMode _sslVerificationMode = MonSslStoreProvider<TRuntime, TPrototype>.DEFAULT_SSL_VERIFICATION_MODE;

        /// <summary>
        /// The default comes from DEFAULT_REQUEST_TIMEOUT, which must stay within the validated
        /// range.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(RequestTimeout) })]
        private int _requestTimeout = MonSslStoreProvider<TRuntime, TPrototype>.DEFAULT_REQUEST_TIMEOUT;
        #endregion
    }
}
