/*
 * Defines a configurable InfluxDB 1.x connector that fits into the generic database connector base
 * by overriding its default values and factory hooks. It supplies defaults for port, database,
 * request timeout, batch sizes and query template. Tag address strings go to one parser held by
 * the instance. Prototypes wrap this connector together with the caller's settings, and the
 * runtime object comes from the runtime factory. Retention policy and measurement are per-instance
 * settings, exposed as attributed properties over fields that carry defaults.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Influx.Runtime;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Metadata;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Stores.Influx
{
    [DisplayName("InfluxDB 1.x [ Legacy ]")]
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "InfluxConnectorProperties", "InfluxConnectorPropertiesOrder")]
    public sealed class MonInfluxConnector : MonDatabaseConnector<MonInfluxConnectorPrototype, MonInfluxConnectorTagAddress>, IMonInfluxConnector
    {
        /// <summary>
        /// Returned by DefaultRequestTimeout; its unit is whatever the base class applies to that
        /// property.
        /// </summary>
        public const int DEFAULT_INFLUX_REQUEST_TIMEOUT = 10000;

        /// <summary>
        /// One parser per connector, reused for every string passed to ParseAddressCore.
        /// </summary>
        private readonly MonInfluxConnectorTagDataAddressParser _parser = new MonInfluxConnectorTagDataAddressParser();

        protected MonInfluxConnector(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        protected MonInfluxConnector(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        public override MonInfluxConnectorPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonInfluxConnectorPrototype(this, settings);
        }

        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            return _parser.Parse(str, settings);
        }

        /// <summary>
        /// An empty array: this connector declares no sub-device types.
        /// </summary>
        public override Type[] SubDeviceTypes => Type.EmptyTypes;


        /// <summary>
        /// Placeholder tokens for query templates; the default template uses every token except
        /// ITEMS_COUNT_TEMPLATE.
        /// </summary>
        public const string DATABASE_NAME_TEMPLATE = "{DATABASE_NAME}";
        public const string RETENTION_POLICY_NAME_TEMPLATE = "{RETENTION_POLICY_NAME}";
        public const string MEASUREMENT_NAME_TEMPLATE = "{MEASUREMENT_NAME}";
        public const string WHERE_CONDITION_TEMPLATE = "{WHERE_CONDITION}";
        public const string TAG_LIST_TEMPLATE = "{TAG_KEYS}";
        public const string ITEMS_COUNT_TEMPLATE = "{ITEMS_COUNT}";
        public const string FIELD_LIST_TEMPLATE = "{FIELD_NAMES}";

        /// <summary>
        /// Format index 5 is the field list, so argument order differs from text order; the result
        /// is "SELECT {FIELD_NAMES} FROM {DATABASE_NAME}.{RETENTION_POLICY_NAME}.{MEASUREMENT_NAME}
        /// WHERE {WHERE_CONDITION} GROUP BY {TAG_KEYS} ORDER BY DESC LIMIT 1", asking for one point
        /// per tag group, newest first.
        /// </summary>
        public static readonly string DEFAULT_QUERY_TEMPLATE = string.Format("SELECT {5} FROM {0}.{1}.{2} WHERE {3} GROUP BY {4} ORDER BY DESC LIMIT 1", DATABASE_NAME_TEMPLATE, RETENTION_POLICY_NAME_TEMPLATE, MEASUREMENT_NAME_TEMPLATE, WHERE_CONDITION_TEMPLATE, TAG_LIST_TEMPLATE, FIELD_LIST_TEMPLATE);

        protected override string DefaultQueryTemplate => DEFAULT_QUERY_TEMPLATE;

        protected override string DefaultDatabase => "timeseries";

        /// <summary>
        /// The factory builds the runtime counterpart from this configuration object, typed by the
        /// Influx runtime interface.
        /// </summary>
        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            return MonRuntimeFactory.CreateInstance<IMonRuntimeInfluxConnector, MonInfluxConnector>(this);
        }

        /// <summary>
        /// A ushort constant that widens to int for both the read and write batch-size overrides,
        /// so 200 items is the default in each direction.
        /// </summary>
        public const ushort DEFAULT_INFLUX_ITEMS_PER_REQUEST = 200;

        protected sealed override int DefaultItemsPerRead => DEFAULT_INFLUX_ITEMS_PER_REQUEST;

        protected override int DefaultItemsPerWrite => DEFAULT_INFLUX_ITEMS_PER_REQUEST;

        protected override int DefaultRequestTimeout => DEFAULT_INFLUX_REQUEST_TIMEOUT;

        /// <summary>
        /// 8086 is InfluxDB's standard HTTP API port.
        /// </summary>
        protected override int DefaultPort => 8086;

        /// <summary>
        /// "autogen" is the retention policy InfluxDB 1.x creates by default for a new database.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "RetentionPolicy" })]
        string _retentionPolicy = "autogen";

        /// <summary>
        /// Editing requires UpdateDevice permission; the value must not be blank or
        /// whitespace-only, must not begin or end with a space, and must not contain illegal
        /// characters.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Retention Policy")]
        [MonBlankValidation(AllowWhiteSpace = false, FieldName = "Retention Policy")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Retention Policy")]
        [MonIllegalCharactersValidation(FieldName = "Retention Policy")]
        [Category("General")]
        [MonSubCategory("Main")]
        public string RetentionPolicy
        {
            get => _retentionPolicy;
            set => _retentionPolicy = value;
        }

        [MonAspectSettings(RelatedProperties = new[] { "Measurement" })]
        string _measurement = "tssamples";

        /// <summary>
        /// Unlike RetentionPolicy, the blank validation here leaves AllowWhiteSpace unset, so
        /// whitespace handling follows the attribute's default.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Measurement")]
        [MonIllegalCharactersValidation(FieldName = "Measurement")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Measurement")]
        [MonBlankValidation(FieldName = "Measurement")]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Measurement
        {
            get => _measurement;
            set => _measurement = value;
        }
    }
}
