/*
 * Configures a PostgreSQL connector device and supplies PostgreSQL-specific defaults to the
 * generic database connector base class. It holds the schema, table, time column, write buffer,
 * timeout and query-template settings, which callers holding the update-device permission may
 * edit. Query text is built from brace tokens such as {SCHEMA} and {TABLE_NAME}, which this class
 * only stores and never fills in. Address strings go to a per-instance tag address parser,
 * prototypes wrap this connector, and the runtime counterpart is built by the runtime factory from
 * this configured instance.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Permissions;

namespace Briretec.Mos.Stores.Pgsql
{
    [DisplayName("Pgsql Connector")]
    public sealed class MonPgsqlConnector : MonDatabaseConnector<MonPgsqlConnectorPrototype, IMonDatabaseConnectorAddress>, IMonPgsqlConnector
    {
        public const int DEFAULT_PGSQL_REQUEST_TIMEOUT = 10000;
        public const int DEFAULT_PGSQL_ITEMS_PER_REQUEST = 100;

        /// <summary>
        /// Built once when the type initializes. string.Format inserts the token constants as
        /// values, so their braces stay as literal text and the result reads "select distinct on
        /// ({TAG_KEYS}) {TAG_KEYS}, {FIELDS+TIME}", "from {SCHEMA}.{TABLE_NAME} ", "where
        /// {KEYS_FILTER}", "group by {TAG_KEYS}, {FIELDS+TIME}", "order by {KEYS+TIME} desc",
        /// joined by CRLF. The token constants are compile-time values, so declaring them after
        /// this field does not leave them empty here.
        /// </summary>
        public static readonly string DEFAULT_PGSQL_QUERY_TEMPLATE = string.Format(
            "select distinct on ({0}) {0}, {1}\r\n" +
            "from {2}.{3} \r\n" +
            "where {4}\r\n" +
            "group by {0}, {1}\r\n" +
            "order by {5} desc", TAG_KEYS_TEMPLATE, FIELDS_AND_TIME_TEMPLATE, SCHEMA_TEMPLATE, TABLE_NAME_TEMPLATE, KEYS_FILTER_TEMPLATE, TAG_KEYS_AND_TIME_TEMPLATE);

        /// <summary>
        /// Each token includes its braces. Several are also spelled out by hand in the default
        /// insert template literal, so renaming one here means editing that literal to match.
        /// </summary>
        public const string TAG_KEYS_TEMPLATE = @"{TAG_KEYS}";
        public const string TIME_COLUMN_TEMPLATE = @"{TIME_COLUMN}";
        public const string SCHEMA_TEMPLATE = @"{SCHEMA}";
        public const string TABLE_NAME_TEMPLATE = @"{TABLE_NAME}";
        public const string KEYS_FILTER_TEMPLATE = @"{KEYS_FILTER}";
        public const string FIELDS_AND_TIME_TEMPLATE = @"{FIELDS+TIME}";
        public const string TAG_KEYS_AND_TIME_TEMPLATE = @"{KEYS+TIME}";
        public const string KEYS_VALUES_TEMPLATE = @"{KEYS_VALUES}";
        public const string TIME_VALUE_TEMPLATE = @"{TIME_VALUE}";
        public const string FIELD_TEMPLATE = @"{FIELD}";


        public const string TIME_COLUMN_DISPLAY_NAME = "Time column";
        public const string INSERT_QUERY_TEMPLATE_DISPLAY_NAME = "Insert Query Template";
        public const string HISTORICAL_QUERY_TEMPLATE_DISPLAY_NAME = "Historical Query Template";

        /// <summary>
        /// A single parser per connector, reused by ParseAddressCore for every address string.
        /// </summary>
        private readonly MonPgsqlConnectorTagDataAddressParser _parser = new MonPgsqlConnectorTagDataAddressParser();

        /// <summary>
        /// Blank values are rejected by validation, and the backing field starts as "time".
        /// </summary>
        [DisplayName(TIME_COLUMN_DISPLAY_NAME)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonBlankValidation]
        public string TimeColumn
        {
            // The accessors carry MonAspect, and the backing field's RelatedProperties entry names
            // this property, so keep both in step when renaming.
            [MonAspect]
            get => _timeColumn;
            [MonAspect]
            set => _timeColumn = value;
        }
        [MonAspectSettings(
            RelatedProperties = new[]
            {
                nameof(TimeColumn)
            })]
        private string _timeColumn = "time";

        /// <summary>
        /// Exposed as TableName but labelled and validated as "Table Prefix". Values must be
        /// non-blank and at most 48 characters, with no leading or trailing space and no illegal
        /// characters.
        /// </summary>
        [DisplayName("Table Prefix")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIllegalCharactersValidation(FieldName = "Table Prefix")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Table Prefix")]
        [MonBlankValidation(FieldName = "Table Prefix")]
        [MonMaximumLengthValidation(FieldName = "Table Prefix", MaximumLength = 48)]
        public string TableName
        {
            [MonAspect]
            get => _tableName;
            [MonAspect]
            set => _tableName = value;
        }
        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(TableName)
             })]
        private string _tableName = "tssamples";

        /// <summary>
        /// The default of 15360 lies between the validator bounds of 500 and 100000.
        /// </summary>
        [DisplayName("Write buffer size")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIntGreaterThanValidation(FieldName = "Write buffer size", Second = 500)]
        [MonIntLessThanValidation(FieldName = "Write buffer size", Second = 100000)]
        public int WriteBufferSize
        {
            [MonAspect]
            get => _writeBufferSize;
            [MonAspect]
            set => _writeBufferSize = value;
        }
        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(WriteBufferSize)
             })]
        private int _writeBufferSize = 15360;


        /// <summary>
        /// Defaults to "public" and carries the same validation rules as the table prefix.
        /// </summary>
        [DisplayName("Schema")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIllegalCharactersValidation(FieldName = "Schema")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Schema")]
        [MonBlankValidation(FieldName = "Schema")]
        [MonMaximumLengthValidation(FieldName = "Schema", MaximumLength = 48)]
        public string Schema
        {
            [MonAspect]
            get => _schema;
            [MonAspect]
            set => _schema = value;
        }
        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(Schema)
             })]
        private string _schema = "public";

        /// <summary>
        /// Given in milliseconds per its display name; the default of 15000 lies between the 1000
        /// and 900000 validator bounds.
        /// </summary>
        [DisplayName("Connection Timeout (ms)")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIntGreaterThanValidation(FieldName = "Connection Timeout (ms)", Second = 1000)]
        [MonIntLessThanValidation(FieldName = "Connection Timeout (ms)", Second = 900000)]
        public int ConnectionTimeout
        {
            [MonAspect]
            get => _connectionTimeout;
            [MonAspect]
            set => _connectionTimeout = value;
        }

        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(ConnectionTimeout)
             })]
        private int _connectionTimeout = 15000;

        /// <summary>
        /// Unlike the other text settings, no validation attributes are attached here.
        /// </summary>
        [DisplayName(INSERT_QUERY_TEMPLATE_DISPLAY_NAME)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string InsertQueryTemplate
        {
            [MonAspect]
            get => _insertQueryTemplate;
            [MonAspect]
            set => _insertQueryTemplate = value;
        }
        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(InsertQueryTemplate)
             })]
        private string _insertQueryTemplate = "insert into {SCHEMA}.{TABLE_NAME} ({TIME_COLUMN},{TAG_KEYS},{FIELD}) VALUES ({TIME_VALUE},{KEYS_VALUES}, @value);";

        [DisplayName(HISTORICAL_QUERY_TEMPLATE_DISPLAY_NAME)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string HistoricalQueryTemplate
        {
            [MonAspect]
            get => _historicalQueryTemplate;
            [MonAspect]
            set => _historicalQueryTemplate = value;
        }
        /// <summary>
        /// The field has no initializer, so the template is null until it is set.
        /// </summary>
        [MonAspectSettings(
             RelatedProperties = new[]
             {
                nameof(HistoricalQueryTemplate)
             })]
        private string _historicalQueryTemplate;


        /// <summary>
        /// Creates a new connector within a context, passing the context, id and options unchanged
        /// to the base.
        /// </summary>
        internal MonPgsqlConnector(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options) 
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this private constructor when deserializing, handing the id, stamp
        /// and sub-devices to the base.
        /// </summary>
        [JsonConstructor]
        private MonPgsqlConnector(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : 
            base(id, stamp, subDevices) //for serialization
        {           
        }

        /// <summary>
        /// Each call builds a new prototype around this connector and the given settings.
        /// </summary>
        public override MonPgsqlConnectorPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonPgsqlConnectorPrototype(this, settings);
        }

        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            return _parser.Parse(str, settings);
        }

        /// <summary>
        /// The base class reads these defaults through the overrides. 5432 is PostgreSQL's standard
        /// port, and reads and writes share the 100-item batch size.
        /// </summary>
        protected override int DefaultRequestTimeout => DEFAULT_PGSQL_REQUEST_TIMEOUT;
        protected override int DefaultItemsPerRead => DEFAULT_PGSQL_ITEMS_PER_REQUEST;
        protected override int DefaultItemsPerWrite => DEFAULT_PGSQL_ITEMS_PER_REQUEST;
        protected override string DefaultQueryTemplate => DEFAULT_PGSQL_QUERY_TEMPLATE;
        protected override string DefaultDatabase => "timeseries";
        protected override int DefaultPort => 5432;

        /// <summary>
        /// Asks the runtime factory for an IMonRuntimePgsqlConnector built from this configured
        /// connector.
        /// </summary>
        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            return MonRuntimeFactory.CreateInstance<IMonRuntimePgsqlConnector, MonPgsqlConnector>(this);
        }
    }
}
