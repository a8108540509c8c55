/*
 * Describes a MongoDB-backed time series store. It holds connection, authentication,
 * document-lifetime, indexing and document-size settings as permission-gated properties with
 * validation attributes, and it passes port, username and request batch defaults to its database
 * store base class. Runtime work is handed off: GetRuntimeInstanceImpl asks the runtime factory
 * for an IMonRuntimeMongoStoreProvider built from this object, and GetKnownPrototype wraps the
 * object in a new prototype. Address handling accepts only Mongo address types, sends address
 * strings to the Mongo parser and falls back to a hash address. History reads are reported as
 * unsupported.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.Mongo.Addresses;
using Briretec.Mos.Stores.Mongo.Runtime;

namespace Briretec.Mos.Stores.Mongo
{
    /// <summary>
    ///     MongoDB time series data store provider.
    /// </summary>
    [DisplayName("MongoDB")]
    [MonObjectMetadata(typeof(MonDataStoreMetadata),
        "MongoStoreProviderProperties",
        "MongoStoreProviderPropertiesOrder")]
    public sealed class MonMongoStoreProvider :
        MonDatabaseStoreProvider<IMonRuntimeMongoStoreProvider, MonMongoStoreProviderPrototype>,
        IMonCommonMongoStoreProvider
    {
        #region Public fields

        /// <summary>
        /// Connection timeout limits in milliseconds. The validation attributes on both
        /// ConnectionTimeout and ServerSelectionTimeout use MIN_CONNECTION_TIMEOUT and
        /// MAX_CONNECTION_TIMEOUT as their bounds.
        /// </summary>
        public const int    DEFAULT_CONNECTION_TIMEOUT = 10000;   // 10 sec
        public const int    MIN_CONNECTION_TIMEOUT = 1000;       // Minimum value (1 sec)
        public const int    MAX_CONNECTION_TIMEOUT = 300000;     // Maximum value (5 minutes)

        /// <summary>
        /// DEFAULT_SST_TIMEOUT seeds _serverSelectionTimeout. MIN_SST_TIMEOUT and MAX_SST_TIMEOUT
        /// have the same values as the connection timeout limits, so the range is 1000 to 300000 ms
        /// either way.
        /// </summary>
        public const int    DEFAULT_SST_TIMEOUT = 30000;         // 30 sec Default server selection timeout (30 sec)
        public const int    MIN_SST_TIMEOUT = 1000;              // Minimum value (1 sec)
        public const int    MAX_SST_TIMEOUT = 300000;            // Maximum value (5 minutes)

        /// <summary>
        /// Idle-time limits in milliseconds. The lower bound is 1 ms, so the range is far wider
        /// than for the two timeouts above.
        /// </summary>
        public const int    DEFAULT_MAX_CONNECTION_IDLE_TIME = 10000;       // 10 sec
        public const int    MIN_MAX_CONNECTION_IDLE_TIME = 1;               // Minimum value (1 ms)
        public const int    MAX_MAX_CONNECTION_IDLE_TIME = 300000;          // Maximum value (5 minutes)

        /// <summary>
        /// Expressed in seconds: 90 * 86400 = 7,776,000, which fits easily in an int.
        /// MIN_DOCUMENT_TTL is the only lower bound applied to DocumentTtl, and no upper bound is
        /// declared.
        /// </summary>
        public const int    DEFAULT_DOCUMENT_TTL = 90 * 86400;  // Default TTL (90 days)
        public const int    MIN_DOCUMENT_TTL = 0;

        /// <summary>
        /// Seeds _authDatabase, so a new provider authenticates against this database until
        /// AuthDatabase is changed.
        /// </summary>
        public const string DEFAULT_AUTH_DATABASE = "admin";

        /// <summary>
        /// Both index flags start enabled for a new provider.
        /// </summary>
        public const bool   DEFAULT_CREATE_METADATA_INDEXES = true;
        public const bool   DEFAULT_CREATE_DATA_INDEXES = true;

        // Default NoSQL database type
        public const MonNoSqlType   DEFAULT_NOSQL_TYPE = MonNoSqlType.MongoDb;

        /// <summary>
        /// Bounds used by the validation attributes on SamplesPerDocument.
        /// </summary>
        public const int MIN_SAMPLES_PER_DOCUMENT = 1;
        public const int MAX_SAMPLES_PER_DOCUMENT = 200000;

        /// <summary>
        /// 1800 = 30 minutes x 60 s, so at one sample per second a document covers half an hour.
        /// </summary>
        public const int DEFAULT_SAMPLES_PER_DOCUMENT = 1800;   // 30 mins x 60 seconds

        public const bool   DEFAULT_CREATE_METADATA = true;

        /// <summary>
        /// Returned through the DefaultPort, DefaultUsername, DefaultSamplesPerRequest and
        /// DefaultSeriesPerRequest overrides, so the base class picks them up.
        /// </summary>
        public const int    DEFAULT_PORT = 27017;
        public const string DEFAULT_USERNAME = "superuser";
        public const int    DEFAULT_SAMPLES_PER_REQUEST = 300;
        public const int    DEFAULT_SERIES_PER_REQUEST = 200;

        /// <summary>
        /// Each display name is used both as a property's DisplayName and as the FieldName of its
        /// validation attributes. Renaming one therefore changes both the UI label and the field
        /// named in validation messages.
        /// </summary>
        public const string CONNECTION_TIMEOUT_DISPLAY_NAME = "Connection Timeout (ms)";
        public const string SERVER_SELECTION_TIMEOUT_DISPLAY_NAME = "Selection Timeout (ms)";
        public const string MAX_CONNECTION_IDLE_DISPLAY_NAME = "Max. Connection Idle (ms)";
        public const string AUTH_DATABASE_DISPLAY_NAME = "Auth. Database";
        public const string DOCUMENT_TTL_DISPLAY_NAME = "Document TTL (s)";

        public const string CREATE_METADATA_INDEXES_DISPLAY_NAME = "Create Metadata Indexes";
        public const string CREATE_DATA_INDEXES_DISPLAY_NAME = "Create Data Indexes";
        public const string NOSQL_TYPE_DISPLAY_NAME = "NoSQL Type";
        public const string SAMPLES_PER_DOCUMENT_DISPLAY_NAME = "Max. Samples per Document";

        public const string REPLICA_SET_DISPLAY_NAME = "Replica Set";

        public const string CREATE_METADATA_DISPLAY_NAME = "Create Metadata";

        #endregion

        #region Static methods

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Passes context, id and options straight to the base class and adds no state of its own.
        /// The configuration fields keep their initializer defaults.
        /// </summary>
        protected MonMongoStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Builds the provider from an id and an object stamp through the base class. The field
        /// initializers still set the defaults first.
        /// </summary>
        protected MonMongoStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        #endregion

        #region Private variables

        #endregion

        #region Public properties

        #endregion

        #region Public methods

        #endregion

        #region Inherited methods

        /// <summary>
        /// The runtime factory receives this configuration object and returns the runtime side
        /// typed as IMonRuntimeMongoStoreProvider.
        /// </summary>
        protected override IMonRuntimeMongoStoreProvider GetRuntimeInstanceImpl()
        {
            return MonRuntimeFactory.CreateInstance<IMonRuntimeMongoStoreProvider, MonMongoStoreProvider>(this);
        }

        /// <summary>
        /// Returns a new prototype on every call, built from this provider and the given settings.
        /// </summary>
        public override MonMongoStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonMongoStoreProviderPrototype(this, settings);
        }

        /// <summary>
        /// Parsing goes entirely to MonMongoStoreAddressParser, which receives the time series, the
        /// string and the settings unchanged.
        /// </summary>
        public override IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings)
        {
            return MonMongoStoreAddressParser.ThrowOrParse(timeSeries, str, settings);
        }

        /// <summary>
        /// All() returns true for an empty array. It throws ArgumentNullException for a null array.
        /// Any type that does not implement IMonMongoStoreAddress makes the whole set unsupported.
        /// </summary>
        public override bool IsSupportedAddressTypes(Type[] addressTypes)
        {
            // Only support IMonMongoStoreAddress types
            return addressTypes.All(x => typeof(IMonMongoStoreAddress).IsAssignableFrom(x));
        }

        /// <summary>
        /// timeSeries is not used. Each call returns a new hash address prototype built only from
        /// the settings.
        /// </summary>
        public override IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings)
        {
            // Pass a hash address by default
            return new MonMongoStoreHashAddressPrototype(settings);
        }

        #endregion

        #region Handlers

        #endregion

        #region Non-public properties

        /// <summary>
        /// These overrides supply this store's defaults to the base class in place of its own
        /// values.
        /// </summary>
        protected override int DefaultSamplesPerRequest => DEFAULT_SAMPLES_PER_REQUEST;

        protected override int DefaultSeriesPerRequest => DEFAULT_SERIES_PER_REQUEST;

        protected override int DefaultPort => DEFAULT_PORT;

        protected override string DefaultUsername => DEFAULT_USERNAME;

        /// <summary>
        /// History reads are reported as unsupported for every instance, whatever the
        /// configuration.
        /// </summary>
        public override bool SupportedHistoryRead => false;

        #endregion

        #region Configuration properties

        #region Connection properties

        /// <summary>
        ///     Client connection timeout
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(CONNECTION_TIMEOUT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MIN_CONNECTION_TIMEOUT)]
        [MonIntLessThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MAX_CONNECTION_TIMEOUT)]
        [System.ComponentModel.Category("General")]
        [MonSubCategory("Timing")]
        public int ConnectionTimeout
        {
            get => _connectionTimeout;
            set => _connectionTimeout = value;
        }

        /// <summary>
        /// Starts at 10000 ms. The setter stores any value it is given; the 1000 to 300000 ms range
        /// comes only from the validation attributes.
        /// </summary>
        private int _connectionTimeout = DEFAULT_CONNECTION_TIMEOUT;

        /// <summary>
        ///     Client server selection timeout
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SERVER_SELECTION_TIMEOUT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = SERVER_SELECTION_TIMEOUT_DISPLAY_NAME, Second = MIN_CONNECTION_TIMEOUT)]
        [MonIntLessThanValidation(FieldName = SERVER_SELECTION_TIMEOUT_DISPLAY_NAME, Second = MAX_CONNECTION_TIMEOUT)]
        [System.ComponentModel.Category("General")]
        [MonSubCategory("Timing")]
        public int ServerSelectionTimeout
        {
            get => _serverSelectionTimeout;
            set => _serverSelectionTimeout = value;
        }

        /// <summary>
        /// Starts at 30000 ms. Its attributes check it against the connection timeout constants,
        /// not the SST ones, but the numbers match.
        /// </summary>
        private int _serverSelectionTimeout = DEFAULT_SST_TIMEOUT;

        /// <summary>
        ///     Client max connection idle time
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(MAX_CONNECTION_IDLE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = MAX_CONNECTION_IDLE_DISPLAY_NAME, Second = MIN_MAX_CONNECTION_IDLE_TIME)]
        [MonIntLessThanValidation(FieldName = MAX_CONNECTION_IDLE_DISPLAY_NAME, Second = MAX_MAX_CONNECTION_IDLE_TIME)]
        [System.ComponentModel.Category("General")]
        [MonSubCategory("Timing")]
        public int MaxConnectionIdleTime
        {
            get => _maxConnectionIdleTime;
            set => _maxConnectionIdleTime = value;
        }

        /// <summary>
        /// Starts at 10000 ms. The setter stores any value; the validation attributes bound it
        /// between 1 and 300000 ms.
        /// </summary>
        private int _maxConnectionIdleTime = DEFAULT_MAX_CONNECTION_IDLE_TIME;

        /// <summary>
        ///     Authentication database
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTH_DATABASE_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = AUTH_DATABASE_DISPLAY_NAME)]
        [MonIllegalCharactersValidation(FieldName = AUTH_DATABASE_DISPLAY_NAME, IllegalCharacters = "%!@#$%^&*?/><,:;'\\|}]{[~`+=.")]
        [System.ComponentModel.Category("Security")]
        [MonSubCategory("Credentials")]
        public string AuthDatabase
        {
            get => _authDatabase;
            set => _authDatabase = value;
        }

        /// <summary>
        /// Starts as "admin". The validation attributes reject leading or trailing spaces and any
        /// character in the listed set, which includes the dot, the slash and most punctuation.
        /// </summary>
        private string _authDatabase = DEFAULT_AUTH_DATABASE;

        /// <summary>
        ///     Document TTL in seconds for all documents created
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(DOCUMENT_TTL_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = DOCUMENT_TTL_DISPLAY_NAME, Second = MIN_DOCUMENT_TTL)]
        [System.ComponentModel.Category("Advanced")]
        [MonSubCategory("Metadata")]
        public int DocumentTtl
        {
            get => _documentTtl;
            set => _documentTtl = value;
        }

        /// <summary>
        /// A lifetime in seconds for created documents, defaulting to 90 days. The only validation
        /// is the lower bound of MIN_DOCUMENT_TTL.
        /// </summary>
        private int _documentTtl = DEFAULT_DOCUMENT_TTL;     // In seconds


        /// <summary>
        ///     Create indexes in the metadata collection
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(CREATE_METADATA_INDEXES_DISPLAY_NAME)]
        [System.ComponentModel.Category("Advanced")]
        [MonSubCategory("Metadata")]
        public bool CreateMetadataIndexes
        {
            get => _createMetadataIndexes;
            set => _createMetadataIndexes = value;
        }

        /// <summary>
        /// Only gates creation of indexes in the metadata collection. It defaults to true and has
        /// no validation.
        /// </summary>
        private bool _createMetadataIndexes = DEFAULT_CREATE_METADATA_INDEXES;


        /// <summary>
        ///     Create indexes in the data collections
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(CREATE_DATA_INDEXES_DISPLAY_NAME)]
        [System.ComponentModel.Category("Advanced")]
        [MonSubCategory("Metadata")]
        public bool CreateDataIndexes
        {
            get => _createDataIndexes;
            set => _createDataIndexes = value;
        }

        /// <summary>
        /// Does the same for the data collections, defaulting to true.
        /// </summary>
        private bool _createDataIndexes = DEFAULT_CREATE_DATA_INDEXES;


        /// <summary>
        ///     NoSQL Server type
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(NOSQL_TYPE_DISPLAY_NAME)]
        [System.ComponentModel.Category("General")]
        [MonSubCategory("Main")]
        public MonNoSqlType NoSqlType
        {
            get => _noSqlType;
            set => _noSqlType = value;
        }

        /// <summary>
        /// Has no initializer, so it starts at default(MonNoSqlType), the enum's zero value.
        /// DEFAULT_NOSQL_TYPE is not assigned here.
        /// </summary>
        private MonNoSqlType _noSqlType;


        /// <summary>
        ///     Number of samples per document
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SAMPLES_PER_DOCUMENT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = SAMPLES_PER_DOCUMENT_DISPLAY_NAME, Second = MIN_SAMPLES_PER_DOCUMENT)]
        [MonIntLessThanValidation(FieldName = SAMPLES_PER_DOCUMENT_DISPLAY_NAME, Second = MAX_SAMPLES_PER_DOCUMENT)]
        [System.ComponentModel.Category("Advanced")]
        [MonSubCategory("Metadata")]
        public int SamplesPerDocument
        {
            get => _samplesPerDocument;
            set => _samplesPerDocument = value;
        }

        /// <summary>
        /// Caps how many samples go into one document. It defaults to 1800 and is bounded by
        /// MIN_SAMPLES_PER_DOCUMENT and MAX_SAMPLES_PER_DOCUMENT (1 to 200000).
        /// </summary>
        private int _samplesPerDocument = DEFAULT_SAMPLES_PER_DOCUMENT;

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(REPLICA_SET_DISPLAY_NAME)]
        [System.ComponentModel.Category("General")]
        [MonSubCategory("Main")]
        public string ReplicaSet
        {
            get => _replicaSet;
            set => _replicaSet = value;
        }

        /// <summary>
        /// Starts null. No validation attributes are declared, so any string, empty or null, is
        /// accepted.
        /// </summary>
        private string _replicaSet;

        /// <summary>
        ///     Create a metadata document in the store
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(CREATE_METADATA_DISPLAY_NAME)]
        [System.ComponentModel.Category("Advanced")]
        [MonSubCategory("Metadata")]
        public bool CreateMetadata
        {
            get => _createMetadata;
            set => _createMetadata = value;
        }

        /// <summary>
        /// Defaults to true and controls whether a metadata document is written to the store.
        /// </summary>
        private bool _createMetadata = DEFAULT_CREATE_METADATA;

        #endregion

        #region Others
        #endregion

        #endregion
    }
}
