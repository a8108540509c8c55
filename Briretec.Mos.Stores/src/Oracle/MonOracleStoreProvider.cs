using System;
using System.Linq;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.Oracle.Runtime;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core;
using Briretec.Mos.Stores.Common.Validation;

namespace Briretec.Mos.Stores.Oracle
{
    /// <summary>
    /// Provides access to Oracle data sources.
    /// </summary>
    /// <seealso cref="Briretec.Mos.Stores.StandardSql.MonStandardSqlStoreProvider{IMonRuntimeOracleStoreProvider, MonOracleStoreProviderPrototype}" />
    /// <seealso cref="IMonOracleStoreProvider" />
    [DisplayName("Oracle Database")]
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "OracleStoreProviderProperties", "OracleStoreProviderPropertiesOrder")]
    public sealed class MonOracleStoreProvider : 
        MonStandardSqlStoreProvider<IMonRuntimeOracleStoreProvider, MonOracleStoreProviderPrototype>, 
        IMonOracleStoreProvider
    {
        #region DATA

        /// <summary>
        /// The default data source.
        /// </summary>
        public const string DEFAULT_DATA_SOURCE =
            "(description=(address=" +
                "(protocol=tcp)" +
                "(port=1521)" +
                "(host=127.0.0.1))" +
                "(connect_data=(service_name=xepdb1)))";

        /// <summary>
        /// The data source
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(DataSource) })]
        private string _dataSource = DEFAULT_DATA_SOURCE;

        /// <summary>
        /// The default TNS admin location.
        /// </summary>
        public const string DEFAULT_TNS_ADMIN_LOCATION = "";

        /// <summary>
        /// The TNS admin location
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(TnsAdminLocation) })]
        private string _tnsAdminLocation = DEFAULT_TNS_ADMIN_LOCATION;

        /// <summary>
        /// The default wallet location.
        /// </summary>
        public const string DEFAULT_WALLET_LOCATION = "";

        /// <summary>
        /// The wallet location
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(WalletLocation) })]
        private string _walletLocation = DEFAULT_WALLET_LOCATION;

        /// <summary>
        /// The default samples per request.
        /// </summary>
        public const int DEFAULT_SAMPLES_PER_REQUEST = 100;

        /// <summary>
        /// The default series per request.
        /// </summary>
        public const int DEFAULT_SERIES_PER_REQUEST = 100;

        /// <summary>
        /// The default port.
        /// </summary>
        public const int DEFAULT_PORT = 1521;

        /// <summary>
        /// The default username.
        /// </summary>
        public const string DEFAULT_USERNAME = "hr";

        /// <summary>
        /// The default schema.
        /// </summary>
        public const string DEFAULT_SCHEMA = "HR";

        /// <summary>
        /// The maximum number of samples per request.
        /// </summary>
        public const int MAX_SAMPLES = 10000;

        /// <summary>
        /// The data source display name
        /// </summary>
        public const string DATA_SOURCE_DISPLAY_NAME = "Data Source";

        /// <summary>
        /// The TNS admin location display name
        /// </summary>
        public const string TNS_ADMIN_LOCATION_DISPLAY_NAME = "TNS Location";

        /// <summary>
        /// The wallet location display name
        /// </summary>
        public const string WALLET_LOCATION_DISPLAY_NAME = "Wallet Location";

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOracleStoreProvider"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="options">The options.</param>
        protected MonOracleStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOracleStoreProvider"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="stamp">The stamp.</param>
        protected MonOracleStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Gets the known prototype.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// MonOracleStoreProviderPrototype.
        /// </returns>
        public override MonOracleStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call returns a new prototype bound to this instance and the given settings.
            // Callers get no cached copy, so changes made to one prototype do not appear in
            // another.
            return new MonOracleStoreProviderPrototype(this, settings);
        }

        /// <summary>
        /// Parses the store address.
        /// </summary>
        /// <param name="timeSeries">The time series.</param>
        /// <param name="str">The string.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>IMonStoreAddressPrototype.</returns>
        public override IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings)
        {
            MonOracleStoreAddressParser parser = new MonOracleStoreAddressParser();
            // A new parser is created on each call, so no parsing state carries over between
            // addresses. Invalid input surfaces from ThrowOrParse rather than as a null result
            // from this method.
            return parser.ThrowOrParse(timeSeries, str, settings);
        }

        /// <summary>
        /// Determines whether [is supported address types] [the specified address types].
        /// </summary>
        /// <param name="addressTypes">The address types.</param>
        /// <returns><c>true</c> if [is supported address types] [the specified address types]; otherwise, <c>false</c>.</returns>
        public override bool IsSupportedAddressTypes(Type[] addressTypes)
        {
            // Enumerable.All returns true for an empty array, so an empty type list counts as
            // supported. A null array throws ArgumentNullException. Every type must be assignable
            // to IMonOracleAddress. A single type that is not assignable makes the whole set
            // unsupported.
            return addressTypes.All(x => typeof(Briretec.Mos.Stores.Oracle.TsAddresses.IMonOracleAddress).IsAssignableFrom(x));
        }

        /// <summary>
        /// Gets the default store address.
        /// </summary>
        /// <param name="timeSeries">The time series.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>IMonStoreAddressPrototype.</returns>
        public override IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings)
        {
            // The default address is always a path address built from the settings alone. The
            // timeSeries argument does not affect which type is returned.
            return new Briretec.Mos.Stores.Oracle.TsAddresses.MonOracleStorePathAddressPrototype(settings);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets a value indicating whether [supported history read].
        /// </summary>
        /// <value><c>true</c> if [supported history read]; otherwise, <c>false</c>.</value>
        public override bool SupportedHistoryRead => true;

        /// <summary>
        /// Gets the default samples per request.
        /// </summary>
        /// <value>The default samples per request.</value>
        protected sealed override int DefaultSamplesPerRequest => DEFAULT_SAMPLES_PER_REQUEST;

        /// <summary>
        /// Gets the default series per request.
        /// </summary>
        /// <value>The default series per request.</value>
        protected sealed override int DefaultSeriesPerRequest => DEFAULT_SERIES_PER_REQUEST;

        /// <summary>
        /// Gets the default port.
        /// </summary>
        /// <value>The default port.</value>
        protected override int DefaultPort => DEFAULT_PORT;

        /// <summary>
        /// Gets the default username.
        /// </summary>
        /// <value>The default username.</value>
        protected override string DefaultUsername => DEFAULT_USERNAME;

        /// <summary>
        /// Gets the default schema.
        /// </summary>
        /// <value>The default schema.</value>
        protected override string DefaultSchema => DEFAULT_SCHEMA;

        /// <summary>
        /// Gets or sets the maximum number of series per request.
        /// </summary>
        /// <value>The maximum number of series per request.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName("Series per Request")]
        [MonIntGreaterThanValidationAttribute(FieldName = "Series per Request", Second = 1)]
        [MonStandardSqlMaxSamplesValidation(MAX_SAMPLES, FieldName = nameof(SeriesPerRequest))]
        public sealed override int SeriesPerRequest
        {
            get
            {
                // This reads the value held by the base class. The override adds no state of its
                // own.
                return base.SeriesPerRequest;
            }
            set
            {
                // The setter only forwards to the base class, so storage and change handling stay
                // in one place. This override exists to attach the validation, permission and
                // display attributes, and it is sealed so they cannot be removed further down.
                base.SeriesPerRequest = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of samples per request.
        /// </summary>
        /// <value>The maximum number of samples per request.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName("Samples per Request")]
        [MonIntGreaterThanValidationAttribute(FieldName = "Samples per Request", Second = 1)]
        [MonStandardSqlMaxSamplesValidation(MAX_SAMPLES, FieldName = nameof(SamplesPerRequest))]
        public sealed override int SamplesPerRequest
        {
            get
            {
                // This reads the base value unchanged, keeping a single source for the sample
                // limit.
                return base.SamplesPerRequest;
            }
            set
            {
                // The same forwarding applies as for SeriesPerRequest. The upper bound is
                // MAX_SAMPLES (10000), and the default is DEFAULT_SAMPLES_PER_REQUEST (100), which
                // is well inside that range.
                base.SamplesPerRequest = value;
            }
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(DATA_SOURCE_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string DataSource
        {
            get
            {
                // This returns the stored descriptor exactly as set, including null if a caller
                // assigned null.
                return _dataSource;
            }
            set
            {
                _dataSource = value;
            }
        }

        /// <summary>
        /// Gets or sets the TNS admin location.
        /// </summary>
        /// <value>The TNS admin location.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(TNS_ADMIN_LOCATION_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string TnsAdminLocation
        {
            get
            {
                // This returns the stored folder as set. It is empty unless a caller has assigned
                // a location.
                return _tnsAdminLocation;
            }
            set
            {
                // This stores the value without checking it. An empty string is the default
                // (DEFAULT_TNS_ADMIN_LOCATION), so code reading this must treat empty as a valid,
                // expected value.
                _tnsAdminLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets the wallet location.
        /// </summary>
        /// <value>The wallet location.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(WALLET_LOCATION_DISPLAY_NAME)]
        [Category("Security")]
        [MonSubCategory("Credentials")]
        public string WalletLocation
        {
            get
            {
                // This returns the stored wallet folder as set. It is empty by default.
                return _walletLocation;
            }
            set
            {
                // This stores the value as given with no path check. The default is an empty
                // string, so readers must accept empty as the normal unset state.
                _walletLocation = value;
            }
        }

        #endregion

        #region PROTECTED

        /// <summary>
        /// Gets the runtime instance implementation.
        /// </summary>
        /// <returns>IMonRuntimeOracleStoreProvider.</returns>
        protected override IMonRuntimeOracleStoreProvider GetRuntimeInstanceImpl()
        {
            // The runtime counterpart is created by the factory from this configuration object.
            // The generic arguments must stay paired with the runtime interface and this concrete
            // type declared on the base class.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeOracleStoreProvider, MonOracleStoreProvider>(this);
        }

        #endregion
    }
}
