using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.StandardSql
{
    /// <summary>
    /// Base of the store providers that write into the tables of a SQL database: the schema and the
    /// prefix of the tables, and whether the store creates the tables, indexes and schema itself.
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "StandardSqlStoreProviderGeneric2Properties")]
    public abstract class MonStandardSqlStoreProvider<TRuntime, TPrototype> : MonTagsetStoreProvider<TRuntime, TPrototype>, IMonStandardSqlStoreProvider
        where TRuntime : IMonRuntimeStoreProvider
        where TPrototype : IMonStandardSqlStoreProviderPrototype
    {
        public const int DEFAULT_CONNECTION_TIMEOUT = 15000;
        public const int MIN_CONNECTION_TIMEOUT = 1000;
        public const int MAX_CONNECTION_TIMEOUT = 900000;
        public const string DEFAULT_TABLE_PREFIX = "tssamples";
        public const int MAX_IDENTIFIER_LENGTH = 48;
        public const bool DEFAULT_AUTO_TABLE_CREATION = true;
        public const bool DEFAULT_AUTO_INDEX_CREATION = true;
        public const bool DEFAULT_AUTO_SCHEMA_CREATION = true;
        public const string DEFAULT_ADDITIONAL_CONNECTION_STRING_PARAMETERS = "";

        public const string CONNECTION_TIMEOUT_DISPLAY_NAME = "Connection Timeout (ms)";
        public const string TABLE_PREFIX_DISPLAY_NAME = "Table Prefix";
        public const string SCHEMA_DISPLAY_NAME = "Schema";
        public const string AUTO_TABLE_CREATION_DISPLAY_NAME = "Auto table creation";
        public const string AUTO_INDEX_CREATION_DISPLAY_NAME = "Auto index creation";
        public const string AUTO_SCHEMA_CREATION_DISPLAY_NAME = "Auto schema creation";
        public const string ADDITIONAL_CONNECTION_STRING_PARAMETERS_DISPLAY_NAME = "Additional Connection String Parameters";

        [MonAspectSettings(RelatedProperties = new[] { nameof(ConnectionTimeout) })]
        private int _connectionTimeout = DEFAULT_CONNECTION_TIMEOUT;
        [MonAspectSettings(RelatedProperties = new[] { nameof(TablePrefix) })]
        private string _tablePrefix = DEFAULT_TABLE_PREFIX;
        [MonAspectSettings(RelatedProperties = new[] { nameof(Schema) })]
        private string _schema;
        [MonAspectSettings(RelatedProperties = new[] { nameof(AutoTableCreation) })]
        private bool _autoTableCreation = DEFAULT_AUTO_TABLE_CREATION;
        [MonAspectSettings(RelatedProperties = new[] { nameof(AutoIndexCreation) })]
        private bool _autoIndexCreation = DEFAULT_AUTO_INDEX_CREATION;
        [MonAspectSettings(RelatedProperties = new[] { nameof(AutoSchemaCreation) })]
        private bool _autoSchemaCreation = DEFAULT_AUTO_SCHEMA_CREATION;
        [MonAspectSettings(RelatedProperties = new[] { nameof(AdditionalConnectionStringParameters) })]
        private string _additionalConnectionStringParameters = DEFAULT_ADDITIONAL_CONNECTION_STRING_PARAMETERS;

        /// <summary>
        /// A new provider starts in the schema its database uses by default.
        /// </summary>
        protected MonStandardSqlStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            Schema = DefaultSchema;
        }

        protected MonStandardSqlStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        /// <summary>
        /// The schema a new provider writes into.
        /// </summary>
        protected abstract string DefaultSchema { get; }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(CONNECTION_TIMEOUT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MIN_CONNECTION_TIMEOUT)]
        [MonIntLessThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MAX_CONNECTION_TIMEOUT)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public int ConnectionTimeout
        {
            get => _connectionTimeout;
            set => _connectionTimeout = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(TABLE_PREFIX_DISPLAY_NAME)]
        [MonBlankValidation(FieldName = TABLE_PREFIX_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = TABLE_PREFIX_DISPLAY_NAME)]
        [MonIllegalCharactersValidation(FieldName = TABLE_PREFIX_DISPLAY_NAME, IllegalCharacters = DATABASE_ILLEGAL_CHARACTERS)]
        [MonMaximumLengthValidation(FieldName = TABLE_PREFIX_DISPLAY_NAME, MaximumLength = MAX_IDENTIFIER_LENGTH)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string TablePrefix
        {
            get => _tablePrefix;
            set => _tablePrefix = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SCHEMA_DISPLAY_NAME)]
        [MonBlankValidation(FieldName = SCHEMA_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = SCHEMA_DISPLAY_NAME)]
        [MonIllegalCharactersValidation(FieldName = SCHEMA_DISPLAY_NAME, IllegalCharacters = DATABASE_ILLEGAL_CHARACTERS)]
        [MonMaximumLengthValidation(FieldName = SCHEMA_DISPLAY_NAME, MaximumLength = MAX_IDENTIFIER_LENGTH)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Schema
        {
            get => _schema;
            set => _schema = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTO_TABLE_CREATION_DISPLAY_NAME)]
        [Category("Advanced")]
        [MonSubCategory("DDL")]
        public bool AutoTableCreation
        {
            get => _autoTableCreation;
            set => _autoTableCreation = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTO_INDEX_CREATION_DISPLAY_NAME)]
        [Category("Advanced")]
        [MonSubCategory("DDL")]
        public bool AutoIndexCreation
        {
            get => _autoIndexCreation;
            set => _autoIndexCreation = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTO_SCHEMA_CREATION_DISPLAY_NAME)]
        [Category("Advanced")]
        [MonSubCategory("DDL")]
        public bool AutoSchemaCreation
        {
            get => _autoSchemaCreation;
            set => _autoSchemaCreation = value;
        }

        /// <summary>
        /// Added as they are to the connection string the store builds, for settings of the driver
        /// that have no property of their own.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADDITIONAL_CONNECTION_STRING_PARAMETERS_DISPLAY_NAME)]
        [Category("Advanced")]
        [MonSubCategory("Connection")]
        public string AdditionalConnectionStringParameters
        {
            get => _additionalConnectionStringParameters;
            set => _additionalConnectionStringParameters = value;
        }
    }
}
