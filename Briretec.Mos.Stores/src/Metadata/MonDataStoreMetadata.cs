/*
 * Builds static lookup tables that describe the configurable properties of devices, connectors and
 * store providers, plus lists that fix the sequence in which those property names are arranged.
 * Each dictionary maps a property name to a MonObjectPropertyMetadata built from a boolean flag
 * and a MonGuiEditorOptions value. Some entries also set CustomItems, HasRuntime or
 * IgnoreCustomEditorInConfigurationServiceWorkaround. Each order list is a plain sequence of
 * names. It mixes names keyed in the provider's own table, names keyed in shared tables here such
 * as SslStoreProviderGeneric2Properties, and names that no table here keys, such as BacklogMode.
 * There are no methods: every table is filled once by its field initializer when the class is
 * first used.
 */
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Stores.Common;
using System.Collections.Generic;

namespace Briretec.Mos.Stores.Metadata
{
    /// <summary>
    /// Static fields are initialized in the order they appear in the text, the first time any
    /// member of the class is accessed. Collection initializers call Dictionary.Add, so a repeated
    /// key in any one table throws. That failure surfaces as a TypeInitializationException, and
    /// then every field of the class becomes unusable, not only the table with the repeated key.
    /// </summary>
    public static class MonDataStoreMetadata
    {
        /// <summary>
        /// The keys come from nameof, so renaming an IMonSecureDevice member updates them at
        /// compile time. The tables further down use string literals and will silently stop
        /// matching if a property is renamed.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SecureDeviceProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { nameof(IMonSecureDevice.UseCredentials), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { nameof(IMonSecureDevice.Username), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { nameof(IMonSecureDevice.Password), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) },
        };

        /// <summary>
        /// Has the same three-entry shape as the secure device table, but for IMonSslDevice
        /// members. SslVerificationMode takes its choices from MonObjectMetadata.SslThreeOptions.
        /// That field belongs to another class and is initialized by that class's own static setup,
        /// so it does not depend on the field order in this file. CustomCaCertificate is the only
        /// entry in this file that sets HasRuntime = false.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SslDeviceProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { nameof(IMonSslDevice.UseSsl), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { nameof(IMonSslDevice.SslVerificationMode), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None){ CustomItems = MonObjectMetadata.SslThreeOptions } },
            { nameof(IMonSslDevice.CustomCaCertificate), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None){ HasRuntime = false } },
        };

        /// <summary>
        /// Only Host and Port are described for IMonEndpointDevice, both passing true with no
        /// editor option. The database connector table below keys the same two names again as
        /// separate instances with the same arguments.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> EndpointDeviceProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { nameof(IMonEndpointDevice.Host), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { nameof(IMonEndpointDevice.Port), new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Literal keys must match property names exactly, including case, because these
        /// dictionaries use the default ordinal string comparer: "ID" and "Id" would be two
        /// different keys. QueryTemplate is the only entry here that pairs CustomEdit with
        /// IgnoreCustomEditorInConfigurationServiceWorkaround set to true. The store provider
        /// tables key Host, Port and Database again.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> DatabaseConnectorProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "Host", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Port", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Database", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "ItemsPerRequest", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "QueryTemplate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) { IgnoreCustomEditorInConfigurationServiceWorkaround = true} },
        };

        /// <summary>
        /// Three entries pass false as the first constructor argument (SubDeviceTypes, WriteMode,
        /// PollingMode), and the other three pass true. Every key here also appears in
        /// InfluxConnectorPropertiesOrder. A key added here without being listed there has no
        /// position in that sequence.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> InfluxConnectorProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "RetentionPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Measurement", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "WritesPerOneLoop", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SubDeviceTypes", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "WriteMode", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "PollingMode", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// List keeps insertion order and accepts repeats, so nothing checks this sequence for
        /// duplicates or for names missing from the tables. It interleaves names keyed in other
        /// tables of this file with names that no table here keys. For example, Host, Port and
        /// Database come from the database connector table, and UseCredentials through
        /// CustomCaCertificate come from the security connector table. ItemsPerWrite and
        /// ReadsPerOneLoop are keyed nowhere here. A name absent from the list gets -1 from
        /// IndexOf.
        /// </summary>
        public static readonly List<string> InfluxConnectorPropertiesOrder = new List<string>()
        {
            "ID",
            "Enabled",
            "Host",
            "Port",
            "Database",
            "RetentionPolicy",
            "Measurement",
            "ItemsPerRequest",
            "ItemsPerWrite",
            "QueryTemplate",
            "PollingMode",
            "WritesPerOneLoop",
            "WriteMode",
            "InterRequestDelay",
            "RequestTimeout",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "ActionAfterCommLost",
            "SubDeviceTypes",
            "SubDevices",
            "ReadsPerOneLoop"
        };

        /// <summary>
        /// Literal-keyed counterpart of the secure device and SSL device tables, with the same six
        /// names, but the two sets are not interchangeable. Here Password sets
        /// IgnoreCustomEditorInConfigurationServiceWorkaround, which the nameof-keyed
        /// SecureDeviceProperties entry does not. CustomCaCertificate has no HasRuntime override
        /// here, unlike SslDeviceProperties.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SecurityConnectorProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "UseCredentials", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Username", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Password", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) { IgnoreCustomEditorInConfigurationServiceWorkaround = true} },
            { "UseSsl", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SslVerificationMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { CustomItems = MonObjectMetadata.SslThreeOptions } },
            { "CustomCaCertificate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Holds two tag entries, TagKey and TagValue, both passing true with no editor option. The
        /// Influx tuple order list below names the same two in the same sequence.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> DatabaseConnectorTagAddressTuplePrototypeGeneric2Properties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "TagKey", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "TagValue", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Holds no entries. The indexer therefore throws KeyNotFoundException for any name, and
        /// TryGetValue returns false, even for TagKey and TagValue, which the order list that
        /// follows does name.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> InfluxConnectorTagAddressTuplePrototypeProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
        };
        /// <summary>
        /// Ordering is kept apart from the metadata, so this list still gives TagKey position 0 and
        /// TagValue position 1 even though the dictionary just above is empty.
        /// </summary>
        public static readonly List<string> InfluxConnectorTagAddressTuplePrototypePropertiesOrder = new List<string>()
        {
            "TagKey",
            "TagValue"
        };

        /// <summary>
        /// Host, Port and Database repeat the database connector table's literal keys as new
        /// instances. UseServerUidInHashAddresses is keyed only here, yet it appears in the MsSql,
        /// Influx, Mongo, Pgsql, Oracle and MySql order lists. It is absent from the Rest order.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> DatabaseStoreProviderGeneric2Properties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "Host", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Port", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Database", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "UseServerUidInHashAddresses", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// Maps display labels to MonSslVerificationMode values, offering two choices. The value
        /// type is object, so the enum values are boxed, and a reader must cast them back to
        /// MonSslVerificationMode. The field must stay above MsSqlStoreProviderProperties: static
        /// fields initialize from top to bottom, so if it moved below, that table would capture
        /// null for CustomItems when it is built.
        /// </summary>
        public static readonly Dictionary<string, object> SslTwoOptions = new Dictionary<string, object>()
        {
            { "Accept Any", MonSslVerificationMode.AcceptAny },
            { "Verify By OS", MonSslVerificationMode.VerifyByOs },
        };

        /// <summary>
        /// This is the only table in this file that offers SslTwoOptions rather than
        /// MonObjectMetadata.SslThreeOptions for SslVerificationMode. UseCredentials gets
        /// CustomEdit here, while every other table that keys UseCredentials gives it
        /// MonGuiEditorOptions.None. SupportedHistoryRead, Port and Host pass false. ID and
        /// DataSource pass true.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> MsSqlStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "DataSource", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SupportedHistoryRead", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Port", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Host", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "SslVerificationMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { CustomItems = SslTwoOptions } },
            { "UseCredentials", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) },
        };
        /// <summary>
        /// Every key of MsSqlStoreProviderProperties appears in this sequence, with Host, Port and
        /// SupportedHistoryRead near the end. Schema, TablePrefix, ConnectionTimeout and the
        /// Auto...Creation names are keyed in StandardSqlStoreProviderGeneric2Properties. The
        /// Add...Tag names are keyed in the tagset table. The Backlog names are keyed nowhere in
        /// this file.
        /// </summary>
        public static readonly List<string> MsSqlStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "DataSource",
            "Database",
            "Schema",
            "TablePrefix",
            "AdditionalConnectionStringParameters",
            "ConnectionTimeout",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "AddServerUidTag",
            "AddStoreUidTag",
            "AddTimeSeriesUidTag",
            "AddTimeSeriesPathTag",
            "AddTimeSeriesCommentTag",
            "AddHostnameTag",
            "UseServerUidInHashAddresses",
            "AutoDatabaseCreation",
            "AutoTableCreation",
            "AutoIndexCreation",
            "AutoSchemaCreation",
            "CustomCaCertificate",
            "Host",
            "Port",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// Credential and SSL set like SecurityConnectorProperties, with RequestTimeout added. Its
        /// Password entry uses CustomEdit without
        /// IgnoreCustomEditorInConfigurationServiceWorkaround, and CustomCaCertificate has no
        /// HasRuntime override. All seven names appear in the Rest, Influx, Mongo, Pgsql, Oracle
        /// and MySql order lists.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SslStoreProviderGeneric2Properties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "UseCredentials", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Username", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Password", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) },
            { "UseSsl", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SslVerificationMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { CustomItems = MonObjectMetadata.SslThreeOptions } },
            { "CustomCaCertificate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "RequestTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// All seven names appear in the MsSql, Pgsql, Oracle and MySql order lists. Some names are
        /// keyed again with different arguments elsewhere: MySqlStoreProviderProperties passes
        /// false for Schema and AutoSchemaCreation, and OracleStoreProviderProperties passes false
        /// for AutoSchemaCreation. So one name can carry different flags in different tables.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> StandardSqlStoreProviderGeneric2Properties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ConnectionTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "TablePrefix", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Schema", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AutoTableCreation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AutoIndexCreation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AutoSchemaCreation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AdditionalConnectionStringParameters", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Holds seven entries. MessageScript and SecretString use CustomEdit without the
        /// workaround flag that the connector tables set. The same seven names open
        /// RestStoreProviderPropertiesOrder in the same sequence.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> RestStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Url", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "HttpHeader", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "HttpMethod", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "MessageScript", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) },
            { "UserAgent", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SecretString", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.CustomEdit) },
        };
        /// <summary>
        /// The seven names from the table above come first. Then come RequestTimeout through
        /// InterRequestInterval, the credential and SSL names, SeriesPerRequest through
        /// MaxBufferSize, and the Backlog names. Unlike the database-backed orders, it lists no
        /// Host, Port, Database, Add...Tag or UseServerUidInHashAddresses names.
        /// </summary>
        public static readonly List<string> RestStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "Url",
            "HttpHeader",
            "HttpMethod",
            "MessageScript",
            "UserAgent",
            "SecretString",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// Six entries pass false: CreateRetentionPolicy, Duration, DurationUnit, ShardDuration,
        /// ShardDurationUnit and ReplicationFactor. The rest pass true. RetentionPolicy and
        /// Measurement carry the same arguments as in InfluxConnectorProperties, but they are
        /// separate instances. AddDataSourceStatusTag is keyed only in this table.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> InfluxStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CreateRetentionPolicy", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Duration", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "DurationUnit", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "ShardDuration", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "ShardDurationUnit", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "ReplicationFactor", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "AddDataSourceStatusTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "RetentionPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Measurement", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// Every key of InfluxStoreProviderProperties appears in this sequence.
        /// AddDataSourceStatusTag sits among the Add...Tag names keyed in
        /// TagsetStoreProviderGeneric2Properties, just before AddHostnameTag. Unlike the SQL
        /// orders, it has no Schema, TablePrefix or AutoTableCreation.
        /// </summary>
        public static readonly List<string> InfluxStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "Host",
            "Port",
            "Database",
            "RetentionPolicy",
            "Measurement",
            "CreateRetentionPolicy",
            "Duration",
            "DurationUnit",
            "ShardDuration",
            "ShardDurationUnit",
            "ReplicationFactor",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "AddServerUidTag",
            "AddStoreUidTag",
            "AddTimeSeriesUidTag",
            "AddTimeSeriesPathTag",
            "AddTimeSeriesCommentTag",
            "AddDataSourceStatusTag",
            "AddHostnameTag",
            "UseServerUidInHashAddresses",
            "AutoDatabaseCreation",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// All twelve entries pass true with MonGuiEditorOptions.None. ConnectionTimeout is also
        /// keyed, with the same arguments, in StandardSqlStoreProviderGeneric2Properties.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> MongoStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "ConnectionTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "ServerSelectionTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "MaxConnectionIdleTime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "ReplicaSet", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AuthDatabase", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "DocumentTtl", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CreateMetadataIndexes", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CreateDataIndexes", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "NoSqlType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SamplesPerDocument", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CreateMetadata", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// AuthDatabase is placed between Username and Password, and ReplicaSet and NoSqlType
        /// follow Database. The sequence has no Add...Tag names and no AutoDatabaseCreation, though
        /// it keeps UseServerUidInHashAddresses.
        /// </summary>
        public static readonly List<string> MongoStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "Host",
            "Port",
            "Database",
            "ReplicaSet",
            "NoSqlType",
            "ServerSelectionTimeout",
            "RequestTimeout",
            "ConnectionTimeout",
            "MaxConnectionIdleTime",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "UseCredentials",
            "Username",
            "AuthDatabase",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "SamplesPerDocument",
            "DocumentTtl",
            "CreateMetadata",
            "CreateMetadataIndexes",
            "CreateDataIndexes",
            "UseServerUidInHashAddresses",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// Holds only three entries. WriteBufferSize and UseCredentials pass false, as
        /// UseCredentials also does in the Oracle and MySql tables. SecurityConnectorProperties and
        /// SslStoreProviderGeneric2Properties pass true for UseCredentials.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> PgsqlStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "WriteBufferSize", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "UseCredentials", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// WriteBufferSize comes right after ID. The other names are all keyed in the standard SQL,
        /// SSL, tagset or database provider tables, except the timing, batch, Backlog and
        /// SupportedHistoryRead names, which are keyed nowhere here. AddDataSourceStatusTag is not
        /// listed.
        /// </summary>
        public static readonly List<string> PgsqlStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "WriteBufferSize",
            "Host",
            "Port",
            "Database",
            "Schema",
            "TablePrefix",
            "AdditionalConnectionStringParameters",
            "ConnectionTimeout",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "AutoTableCreation",
            "AutoIndexCreation",
            "AutoSchemaCreation",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "AddServerUidTag",
            "AddStoreUidTag",
            "AddTimeSeriesUidTag",
            "AddTimeSeriesPathTag",
            "AddTimeSeriesCommentTag",
            "AutoDatabaseCreation",
            "AddHostnameTag",
            "UseServerUidInHashAddresses",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// Every entry except ID, DataSource, TnsAdminLocation and WalletLocation passes false.
        /// SslVerificationMode here sets no CustomItems, unlike every other table in this file that
        /// keys it.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> OracleStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "DataSource", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "TnsAdminLocation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "WalletLocation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "Host", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Port", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "UseCredentials", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Database", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "AutoSchemaCreation", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "AutoDatabaseCreation", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "UseSsl", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "SslVerificationMode", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "CustomCaCertificate", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// TnsAdminLocation sits between TablePrefix and AdditionalConnectionStringParameters, and
        /// WalletLocation follows Password. Host, Port, Database and the SSL names are still
        /// listed, even though the table above keys them with false.
        /// </summary>
        public static readonly List<string> OracleStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "DataSource",
            "Schema",
            "TablePrefix",
            "TnsAdminLocation",
            "AdditionalConnectionStringParameters",
            "Host",
            "Port",
            "Database",
            "ConnectionTimeout",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "UseCredentials",
            "Username",
            "Password",
            "WalletLocation",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "AutoTableCreation",
            "AutoIndexCreation",
            "AutoSchemaCreation",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "AddServerUidTag",
            "AddStoreUidTag",
            "AddTimeSeriesUidTag",
            "AddTimeSeriesPathTag",
            "AddTimeSeriesCommentTag",
            "AutoDatabaseCreation",
            "AddHostnameTag",
            "UseServerUidInHashAddresses",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// Of four entries, three pass false: AutoSchemaCreation, Schema and UseCredentials. Only
        /// ID passes true.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> MySqlStoreProviderProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AutoSchemaCreation", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "Schema", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "UseCredentials", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };
        /// <summary>
        /// Schema and AutoSchemaCreation come after UseServerUidInHashAddresses, which is later
        /// than in the Pgsql and Oracle orders, where they follow Database or DataSource.
        /// </summary>
        public static readonly List<string> MySqlStoreProviderPropertiesOrder = new List<string>()
        {
            "ID",
            "Host",
            "Port",
            "Database",
            "TablePrefix",
            "AdditionalConnectionStringParameters",
            "ConnectionTimeout",
            "RequestTimeout",
            "WaitAfterWrite",
            "WaitAfterError",
            "InterRequestInterval",
            "UseCredentials",
            "Username",
            "Password",
            "UseSsl",
            "SslVerificationMode",
            "CustomCaCertificate",
            "SeriesPerRequest",
            "SamplesPerRequest",
            "MaxBufferSize",
            "AddServerUidTag",
            "AddStoreUidTag",
            "AddTimeSeriesUidTag",
            "AddTimeSeriesPathTag",
            "AddTimeSeriesCommentTag",
            "AutoDatabaseCreation",
            "AddHostnameTag",
            "UseServerUidInHashAddresses",
            "Schema",
            "AutoSchemaCreation",
            "AutoTableCreation",
            "AutoIndexCreation",
            "BacklogMode",
            "BacklogFileSize",
            "BacklogFilesCount",
            "BacklogBufferSize",
            "BacklogFlushPeriod",
            "SupportedHistoryRead"
        };

        /// <summary>
        /// All seven entries pass true with MonGuiEditorOptions.None. Every name appears in the
        /// MsSql, Influx, Pgsql, Oracle and MySql order lists, and none appears in the Rest or
        /// Mongo orders. AutoDatabaseCreation is keyed here and again, with false, in
        /// OracleStoreProviderProperties.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> TagsetStoreProviderGeneric2Properties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { "AddServerUidTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AddStoreUidTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AddTimeSeriesUidTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AddTimeSeriesPathTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AddTimeSeriesCommentTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AutoDatabaseCreation", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "AddHostnameTag", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };
    }
}
