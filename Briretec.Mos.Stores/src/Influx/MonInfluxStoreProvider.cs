/*
 * Defines the InfluxDB store provider. It supplies the Influx-specific prototype, the address
 * parsing and the default address to its tagset base class, and builds its runtime instance
 * through MonRuntimeFactory. It also passes port, username and batch-size defaults to the base
 * class through sealed overrides. Retention-policy, measurement, shard, replication and tagging
 * settings are plain properties over private fields, and those fields' initializers hold the
 * defaults. The validation and permission attributes on each property, and the aspect settings
 * that tie each field to its property, carry the rules that the surrounding framework applies.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Influx.Addresses;
using Briretec.Mos.Stores.Influx.Runtime;
using Briretec.Mos.Stores.Metadata;
using PostSharp.Aspects;

namespace Briretec.Mos.Stores.Influx {
    /// <summary>
    /// The two strings are looked up in MonDataStoreMetadata, so they must match names defined
    /// there; DisplayName gives the provider type its shown name.
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "InfluxStoreProviderProperties", "InfluxStoreProviderPropertiesOrder")]
    [DisplayName(@"InfluxDB")]
    public sealed class MonInfluxStoreProvider : MonTagsetStoreProvider<IMonRuntimeInfluxStoreProvider, MonInfluxStoreProviderPrototype>, IMonInfluxStoreProvider {

        #region Overriden members
        /// <summary>
        /// Each call builds a new prototype bound to this provider and the given settings; nothing
        /// is cached between calls.
        /// </summary>
        public override MonInfluxStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings) {
            return new MonInfluxStoreProviderPrototype(this, settings);
        }

        /// <summary>
        /// A new parser is created per call, and ThrowOrParse produces the result from the time
        /// series, the raw address string and the settings.
        /// </summary>
        public override IMonStoreAddressPrototype ParseAddress(Core.TimeSeries.MonTimeSeries timeSeries, string str, MonPrototypeSettings settings) {
            var parser = new MonInfluxStoreAddressParser();
            return parser.ThrowOrParse(timeSeries, str, settings);
        }

        /// <summary>
        /// Enumerable.All returns true for an empty array and throws ArgumentNullException for a
        /// null one; otherwise every type must be IMonInfluxStoreAddress or assignable to it, so a
        /// single non-Influx type makes the whole set unsupported.
        /// </summary>
        public override bool IsSupportedAddressTypes(Type[] addressTypes) {
            return addressTypes.All(x => typeof(IMonInfluxStoreAddress).IsAssignableFrom(x));
        }

        /// <summary>
        /// The time series argument is not read, so every series gets a path-address prototype
        /// built only from the settings.
        /// </summary>
        public override IMonStoreAddressPrototype GetDefaultStoreAddress(Core.TimeSeries.MonTimeSeries timeSeries, MonPrototypeSettings settings) {
            return new MonInfluxStorePathAddressPrototype(settings);
        }

        /// <summary>
        /// Batch sizes come from the constants below: 300 samples and 200 series per request.
        /// </summary>
        protected sealed override int DefaultSamplesPerRequest => MonInfluxStoreProvider.DEFAULT_SAMPLES_PER_REQUEST;

        protected sealed override int DefaultSeriesPerRequest => MonInfluxStoreProvider.DEFAULT_SERIES_PER_REQUEST;

        /// <summary>
        /// The port and username defaults are 8086 and superuser, taken from the constants section.
        /// </summary>
        protected sealed override int DefaultPort => MonInfluxStoreProvider.DEFAULT_PORT;

        protected override string DefaultUsername => MonInfluxStoreProvider.DEFAULT_USERNAME;

        /// <summary>
        /// Tells callers that this provider supports reading history.
        /// </summary>
        public override bool SupportedHistoryRead => true;

        #endregion

        #region Constructors
        /// <summary>
        /// A constructor used to create an instance when its id and options are known.
        /// </summary>
        /// <param name="id">An object containing core name and namespace of the object. The Id is invariant and may not be changed once assigned.</param>
        protected MonInfluxStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options) {
        }

        /// <summary>
        /// A constructor used to create an instance when its id and stamp are known.
        /// </summary>
        protected MonInfluxStoreProvider(MonTextId id, MonObjectStamp stamp) : base(id, stamp) {
        }

        /// <summary>
        /// The factory receives this provider and returns its runtime counterpart, typed as
        /// IMonRuntimeInfluxStoreProvider.
        /// </summary>
        protected override IMonRuntimeInfluxStoreProvider GetRuntimeInstanceImpl() {
            return MonRuntimeFactory.CreateInstance<IMonRuntimeInfluxStoreProvider, MonInfluxStoreProvider>(this);
        }
        #endregion

        #region Properties

        #region Main
        /// <summary>
        /// Rejects blank values, including whitespace-only ones because AllowWhiteSpace is false.
        /// It also rejects values with leading or trailing spaces and values with illegal
        /// characters. Changing it needs the UpdateStore permission, and the default is autogen.
        /// </summary>
        [MonBlankValidation(FieldName = "Retention Policy", AllowWhiteSpace = false)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Retention Policy")]
        [MonIllegalCharactersValidation(FieldName = "Retention Policy")]
        [DisplayName("Retention Policy")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string RetentionPolicy {
            get {
                return _retentionPolicy;
            }
            set {
                _retentionPolicy = value;
            }
        }

        /// <summary>
        /// Gets the same checks as RetentionPolicy, except that the blank check leaves
        /// AllowWhiteSpace unset; the default is tssamples.
        /// </summary>
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Measurement")]
        [MonIllegalCharactersValidation(FieldName = "Measurement")]
        [MonBlankValidation(FieldName = "Measurement")]
        [DisplayName("Measurement")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Measurement {
            get {
                return _measurement;
            }
            set {
                _measurement = value;
            }
        }

        /// <summary>
        /// Checked by an int-greater-than validation against MIN_DURATION (1); together with
        /// DurationUnit it gives the period, which is 90 Day by default.
        /// </summary>
        [DisplayName("Duration")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [MonIntGreaterThanValidation(FieldName = "Duration", Second = MIN_DURATION)]
        public int Duration {
            get {
                return _duration;
            }
            set {
                _duration = value;
            }
        }

        [DisplayName("Duration unit")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        public MonInfluxRPDurationUnit DurationUnit {
            get {
                return _durationUnit;
            }
            set {
                _durationUnit = value;
            }
        }

        /// <summary>
        /// Checked against MIN_SHARD_DURATION (1); together with ShardDurationUnit it defaults to 1
        /// Day.
        /// </summary>
        [MonIntGreaterThanValidation(FieldName = "Shard duration", Second = MIN_SHARD_DURATION)]
        [DisplayName("Shard duration")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        public int ShardDuration {
            get {
                return _shardDuration;
            }
            set {
                _shardDuration = value;
            }
        }

        [DisplayName("Shard duration unit")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        public MonInfluxRPDurationUnit ShardDurationUnit {
            get {
                return _shardDurationUnit;
            }
            set {
                _shardDurationUnit = value;
            }
        }
        /// <summary>
        /// Checked against MIN_REPLICATION_FACTOR (1); the default is 3.
        /// </summary>
        [MonIntGreaterThanValidation(FieldName = "Replication factor", Second = MIN_REPLICATION_FACTOR)]
        [DisplayName("Replication factor")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        public int ReplicationFactor {
            get {
                return _replicationFactor;
            }
            set {
                _replicationFactor = value;
            }
        }

        #endregion

        #region Advanced
        /// <summary>
        /// Starts as true through DEFAULT_CREATE_RETENTION_POLICY.
        /// </summary>
        [DisplayName("Create retention policy")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Advanced")]
        public bool CreateRetentionPolicy {
            get {
                return _createRetentionPolicy;
            }
            set {
                _createRetentionPolicy = value;
            }
        }
        #endregion

        #region MetaData
        /// <summary>
        /// Shown under Advanced and Metadata; the field behind it starts as false.
        /// </summary>
        [DisplayName("Use Data Source Status as Tag")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [Category("Advanced")]
        [MonSubCategory("Metadata")]
        public bool AddDataSourceStatusTag {
            get {
                return _addDataSourceStatusTag;
            }
            set {
                _addDataSourceStatusTag = value;
            }
        }
        #endregion

        #endregion

        #region Fields
        /// <summary>
        /// Each field's MonAspectSettings names the property it backs, so the field-to-property
        /// pairing must stay one-to-one if fields are added or renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(CreateRetentionPolicy) })]
        private bool _createRetentionPolicy = DEFAULT_CREATE_RETENTION_POLICY;
        public const bool DEFAULT_CREATE_RETENTION_POLICY = true;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(Duration) })]
        private int _duration = DEFAULT_DURATION;
        public const int DEFAULT_DURATION = 90;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(DurationUnit) })]
        private MonInfluxRPDurationUnit _durationUnit = DEFAULT_DURATION_UNIT;
        public const MonInfluxRPDurationUnit DEFAULT_DURATION_UNIT = MonInfluxRPDurationUnit.Day;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(ShardDuration) })]
        private int _shardDuration = DEFAULT_SHARD_DURATION;
        public const int DEFAULT_SHARD_DURATION = 1;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(ShardDurationUnit) })]
        private MonInfluxRPDurationUnit _shardDurationUnit = DEFAULT_SHARD_DURATION_UNIT;
        public const MonInfluxRPDurationUnit DEFAULT_SHARD_DURATION_UNIT = MonInfluxRPDurationUnit.Day;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(ReplicationFactor) })]
        private int _replicationFactor = DEFAULT_REPLICATION_FACTOR;
        public const int DEFAULT_REPLICATION_FACTOR = 3;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(RetentionPolicy) })]
        private string _retentionPolicy = DEFAULT_RETENTION_POLICY;
        public const string DEFAULT_RETENTION_POLICY = "autogen";

        [MonAspectSettings(RelatedProperties = new string[] { nameof(Measurement) })]
        private string _measurement = DEFAULT_MEASUREMENT;
        public const string DEFAULT_MEASUREMENT = "tssamples";

        /// <summary>
        /// This field has no initializer, so it starts at default(bool), false, which matches
        /// DEFAULT_DATA_SOURCE_TAG; editing that constant does not change the starting value.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(AddDataSourceStatusTag) })]
        private bool _addDataSourceStatusTag;
        public const bool DEFAULT_DATA_SOURCE_TAG = false;
        #endregion

        #region Constants

        /// <summary>
        /// These four values reach the base class through the Default overrides near the top of the
        /// class.
        /// </summary>
        public const int DEFAULT_PORT = 8086;
        public const string DEFAULT_USERNAME = "superuser";
        public const int DEFAULT_SAMPLES_PER_REQUEST = 300;
        public const int DEFAULT_SERIES_PER_REQUEST = 200;
        /// <summary>
        /// The display-name constants repeat the literals written in the DisplayName and FieldName
        /// attributes as separate copies, so renaming a field's label means changing both places.
        /// </summary>
        public const string CREATE_RETENTION_POLICY_DISPLAY_NAME = "Create retention policy";
        public const string DURATION_DISPLAY_NAME = "Duration";
        public const int MIN_DURATION = 1;
        public const string DURATION_UNIT_DISPLAY_NAME = "Duration unit";
        public const string SHARD_DURATION_DISPLAY_NAME = "Shard duration";
        public const int MIN_SHARD_DURATION = 1;
        public const string SHARD_DURATION_UNIT_DISPLAY_NAME = "Shard duration unit";
        public const string REPLICATION_FACTOR_DISPLAY_NAME = "Replication factor";
        public const int MIN_REPLICATION_FACTOR = 1;
        public const string RETENTION_POLICY_DISPLAY_NAME = "Retention Policy";
        public const string MEASUREMENT_DISPLAY_NAME = "Measurement";
        public const string ADD_DATA_SOURCE_TAG_DISPLAY_NAME = "Use Data Source Status as Tag";
        #endregion
    }
}
