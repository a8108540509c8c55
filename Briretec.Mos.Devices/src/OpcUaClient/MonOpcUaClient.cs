/*
 * Defines an abstract OPC UA client device built on the capacity device base. It turns address
 * strings into address prototypes through a private parser, supplies default batch sizes, request
 * timeout and write mode, and exposes subscription and monitored-item settings as
 * permission-guarded, validated properties. Each setting follows one pattern: a default constant,
 * a display-name constant, optional min/max constants fed to validation attributes, and a backing
 * field tagged with the aspect setting that names its property. UpdateMode is linked to polling,
 * because choosing any mode other than Poll forces PollingMode off, and IsSupportedPollingMode
 * accepts demand polling only in Poll mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Briretec.Mos.Devices.OpcUaClient.Validation;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// The metadata attribute ties this device family to the device metadata type under the
    /// "OpcUaDeviceProperties" key. The generic arguments only constrain the parent, prototype and
    /// runtime types, while sub-devices and data addresses are fixed to the OPC UA client kinds.
    /// </summary>
    [MonObjectMetadata(typeof(MonDeviceMetadata), "OpcUaDeviceProperties")]
    public abstract class MonOpcUaClient<TParent, TPrototype, TRuntime> : MonCapacityDevice<TParent, TRuntime, TPrototype, MonOpcUaClientSubDeviceCollection, MonOpcUaClientSubDevice, IMonOpcUaClientDataAddress>, IMonOpcUaClientDevice
        where TParent : IMonTrackingObject, IMonContextDependent
        where TPrototype : IMonOpcUaClientDevicePrototype
        where TRuntime : IMonRuntimeOpcUaClientDeviceBase
    {
        /// <summary>
        /// One parser per device instance, created with the object and never replaced;
        /// ParseAddressCore is its only user here.
        /// </summary>
        private readonly MonOpcUaClientDataAddressParser _parser = new MonOpcUaClientDataAddressParser();

        /// <summary>
        /// Creates a device inside a context; all setting fields start from their DEFAULT_
        /// constants through their field initializers before the base constructor body runs.
        /// </summary>
        protected MonOpcUaClient(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {}

        /// <summary>
        /// Builds a device from an id, stamp and ready-made sub-devices, passing them straight to
        /// the base; the setting fields still start at their defaults here.
        /// </summary>
        protected MonOpcUaClient(MonTextId id, MonObjectStamp stamp, MonOpcUaClientSubDevice[] subDevices) : base(id, stamp, subDevices)
        {}
        
        /// <summary>
        /// Decides whether a polling mode is allowed and fills hint with text for the caller. Off
        /// is judged entirely by the base class, so this override adds a rule only for On.
        /// </summary>
        public override bool IsSupportedPollingMode(MonPollingMode mode, out string hint)
        {
            switch (mode) {
                case MonPollingMode.Off:
                    return base.IsSupportedPollingMode(mode, out hint);
                // For On, hint is always filled with the "not supported" message formatted with
                // the current UpdateMode, even when the result is true, so callers should read
                // hint only on false. With UpdateMode Subscription the result is false; with Poll
                // it is true.
                case MonPollingMode.On:
                    hint = String.Format(Properties.Resources.MonOpcUaClient_Demand_polling_not_supported, UpdateMode);
                    return UpdateMode == MonOpcUaClientUpdateMode.Poll;
                // Any value outside Off and On, for example a cast integer, throws rather than
                // returning false.
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Default maximum count of addresses in one OPC UA request
        /// </summary>
        public const int DEFAULT_OPCUA_CLIENT_ITEMS_PER_REQUEST = 200;

        /// <summary>
        /// Default request timeout
        /// </summary>
        public const int DEFAULT_REQUEST_TIMEOUT = 30000;

        /// <summary>
        /// Address text from the base class is turned into an address prototype by the shared
        /// parser, which also receives the prototype settings.
        /// </summary>
        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            return _parser.Parse(str, settings);
        }

        /// <summary>
        /// Sealed, so derived devices cannot change the default read batch of 200 addresses; the
        /// write default below is not sealed and can still be overridden.
        /// </summary>
        protected sealed override int DefaultItemsPerRead => DEFAULT_OPCUA_CLIENT_ITEMS_PER_REQUEST;
        protected override int DefaultItemsPerWrite => DEFAULT_OPCUA_CLIENT_ITEMS_PER_REQUEST;

        /// <summary>
        /// Sealed as well, so every derived device starts from the 30000 default timeout.
        /// </summary>
        protected sealed override int DefaultRequestTimeout => DEFAULT_REQUEST_TIMEOUT;

        /// <summary>
        /// Builds a new one-element array on every read, so callers may modify the returned array
        /// without affecting the device.
        /// </summary>
        public override Type[] SubDeviceTypes => new[] {typeof(MonOpcUaClientSubDevice)};

        /// <summary>
        /// Writes default to OnChange mode for this device family.
        /// </summary>
        protected override MonWriteMode DefaultWriteMode => MonWriteMode.OnChange;

        #region Subscription parameters

        /// <summary>
        /// Default used when a device is created; the validators below check user-set values
        /// against MIN_PUBLISHING_INTERVAL and MAX_PUBLISHING_INTERVAL.
        /// </summary>
        public const int DEFAULT_PUBLISHING_INTERVAL = 1000;

        public const string PUBLISHING_INTERVAL_DISPLAY_NAME = "Publishing Interval (ms)";
        public const int MIN_PUBLISHING_INTERVAL = 100;
        public const int MAX_PUBLISHING_INTERVAL = 60000;

        /// <summary>
        /// RelatedProperties links this backing field to the PublishingInterval property; nameof
        /// keeps the link intact if the property is renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[]{nameof(PublishingInterval)})]
        private int _publishingInterval = DEFAULT_PUBLISHING_INTERVAL;

        /// <summary>
        /// The same display-name constant feeds both DisplayName and the validators' FieldName, so
        /// validation messages use the label the user sees.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(PUBLISHING_INTERVAL_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        [MonIntGreaterThanValidation(FieldName = PUBLISHING_INTERVAL_DISPLAY_NAME, Second = MIN_PUBLISHING_INTERVAL)]
        [MonIntLessThanValidation(FieldName = PUBLISHING_INTERVAL_DISPLAY_NAME, Second = MAX_PUBLISHING_INTERVAL)]
        public int PublishingInterval
        {
            get => _publishingInterval;
            set => _publishingInterval = value;
        }

        /// <summary>
        /// A default of 0 equals the minimum of 0, so the default lies on the lower bound of this
        /// setting's range.
        /// </summary>
        public const int DEFAULT_MAX_NOTIFICATIONS_PER_PUBLISH = 0;

        public const string MAX_NOTIFICATIONS_PER_PUBLISH_DISPLAY_NAME = "Max. Notifications per Publish";
        public const int MIN_MAX_NOTIFICATIONS_PER_PUBLISH = 0;
        public const int MAX_MAX_NOTIFICATIONS_PER_PUBLISH = 9999999;

        [MonAspectSettings(RelatedProperties = new[] {nameof(MaxNotificationsPerPublish)})]
        private int _maxNotificationsPerPublish = DEFAULT_MAX_NOTIFICATIONS_PER_PUBLISH;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(MAX_NOTIFICATIONS_PER_PUBLISH_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        [MonIntGreaterThanValidation(FieldName = MAX_NOTIFICATIONS_PER_PUBLISH_DISPLAY_NAME,
            Second = MIN_MAX_NOTIFICATIONS_PER_PUBLISH)]
        [MonIntLessThanValidation(FieldName = MAX_NOTIFICATIONS_PER_PUBLISH_DISPLAY_NAME,
            Second = MAX_MAX_NOTIFICATIONS_PER_PUBLISH)]
        public int MaxNotificationsPerPublish
        {
            get => _maxNotificationsPerPublish;
            set => _maxNotificationsPerPublish = value;
        }

        /// <summary>
        /// The keep-alive count defaults to 5 within the range 1 to 3333333.
        /// </summary>
        public const int DEFAULT_KEEP_ALIVE_COUNT = 5;
        public const string KEEP_ALIVE_COUNT_DISPLAY_NAME = "Keep Alive Count";
        public const int MIN_KEEP_ALIVE_COUNT = 1;
        public const int MAX_KEEP_ALIVE_COUNT = 3333333;

        [MonAspectSettings(RelatedProperties = new[] {nameof(KeepAliveCount)})]
        private int _keepAliveCount = DEFAULT_KEEP_ALIVE_COUNT;

        /// <summary>
        /// Besides the two range checks, this property carries MonKeepAliveCountValidation as a
        /// further validator.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(KEEP_ALIVE_COUNT_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        [MonIntGreaterThanValidation(FieldName = KEEP_ALIVE_COUNT_DISPLAY_NAME, Second = MIN_KEEP_ALIVE_COUNT)]
        [MonIntLessThanValidation(FieldName = KEEP_ALIVE_COUNT_DISPLAY_NAME, Second = MAX_KEEP_ALIVE_COUNT)]
        [MonKeepAliveCountValidation(FieldName = KEEP_ALIVE_COUNT_DISPLAY_NAME)]
        public int KeepAliveCount
        {
            get => _keepAliveCount;
            set => _keepAliveCount = value;
        }

        /// <summary>
        /// Subscription priority is a byte, so its type alone limits it to 0 to 255 and it carries
        /// no range validators.
        /// </summary>
        public const byte DEFAULT_SUBSCRIPTION_PRIORITY = 0;
        public const string SUBSCRIPTION_PRIORITY_DISPLAY_NAME = "Subscription Priority";

        [MonAspectSettings(RelatedProperties = new[] {nameof(SubscriptionPriority)})]
        private byte _subscriptionPriority = DEFAULT_SUBSCRIPTION_PRIORITY;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(SUBSCRIPTION_PRIORITY_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        public byte SubscriptionPriority
        {
            get => _subscriptionPriority;
            set => _subscriptionPriority = value;
        }

        /// <summary>
        /// The lifetime count defaults to 300 within the range 3 to 9999999.
        /// </summary>
        public const int DEFAULT_LIFETIME_COUNT = 300;
        public const string LIFETIME_COUNT_DISPLAY_NAME = "Lifetime Count";
        public const int MIN_LIFETIME_COUNT = 3;
        public const int MAX_LIFETIME_COUNT = 9999999;

        [MonAspectSettings(RelatedProperties = new[] {nameof(LifetimeCount)})]
        private int _lifeTimeCount = DEFAULT_LIFETIME_COUNT;

        /// <summary>
        /// Like KeepAliveCount, this property adds a dedicated validator,
        /// MonLifetimeCountValidation, on top of the min/max checks.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(LIFETIME_COUNT_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        [MonIntGreaterThanValidation(FieldName = LIFETIME_COUNT_DISPLAY_NAME, Second = MIN_LIFETIME_COUNT)]
        [MonIntLessThanValidation(FieldName = LIFETIME_COUNT_DISPLAY_NAME, Second = MAX_LIFETIME_COUNT)]
        [MonLifetimeCountValidation(FieldName = LIFETIME_COUNT_DISPLAY_NAME)]
        public int LifetimeCount
        {
            get => _lifeTimeCount;
            set => _lifeTimeCount = value;
        }

        #endregion

        #region Monitored items parameters

        /// <summary>
        /// Monitored-item settings start here; they share the "Subscription" category but are
        /// grouped under the "Monitored Items" subcategory, not "Parameters".
        /// </summary>
        public const int DEFAULT_SAMPLE_INTERVAL = 500;

        public const string SAMPLE_INTERVAL_DISPLAY_NAME = "Sample Interval (ms)";
        /// <summary>
        /// The lower bound here is -1, the only negative minimum among these settings, so a
        /// negative value can pass this range check.
        /// </summary>
        public const int MIN_SAMPLE_INTERVAL = -1;
        public const int MAX_SAMPLE_INTERVAL = 50000;

        [MonAspectSettings(RelatedProperties = new[] {nameof(SampleInterval)})]
        private int _sampleInterval = DEFAULT_SAMPLE_INTERVAL;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(SAMPLE_INTERVAL_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        [MonIntGreaterThanValidation(FieldName = SAMPLE_INTERVAL_DISPLAY_NAME, Second = MIN_SAMPLE_INTERVAL)]
        [MonIntLessThanValidation(FieldName = SAMPLE_INTERVAL_DISPLAY_NAME, Second = MAX_SAMPLE_INTERVAL)]
        public int SampleInterval
        {
            get => _sampleInterval;
            set => _sampleInterval = value;
        }

        /// <summary>
        /// Queue size defaults to 10 within the range 0 to 1000.
        /// </summary>
        public const int DEFAULT_QUEUE_SIZE = 10;

        public const string QUEUE_SIZE_DISPLAY_NAME = "Queue Size";
        public const int MIN_QUEUE_SIZE = 0;
        public const int MAX_QUEUE_SIZE = 1000;

        [MonAspectSettings(RelatedProperties = new[] {nameof(QueueSize)})]
        private int _queueSize = DEFAULT_QUEUE_SIZE;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(QUEUE_SIZE_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        [MonIntGreaterThanValidation(FieldName = QUEUE_SIZE_DISPLAY_NAME, Second = MIN_QUEUE_SIZE)]
        [MonIntLessThanValidation(FieldName = QUEUE_SIZE_DISPLAY_NAME, Second = MAX_QUEUE_SIZE)]
        public int QueueSize
        {
            get => _queueSize;
            set => _queueSize = value;
        }

        /// <summary>
        /// Boolean and enum settings from here on carry no validators; their types limit their
        /// values.
        /// </summary>
        public const bool DEFAULT_DISCARD_OLDEST = false;

        public const string DISCARD_OLDEST_DISPLAY_NAME = "Discard Oldest";

        [MonAspectSettings(RelatedProperties = new[] {nameof(DiscardOldest)})]
        private bool _discardOldest = DEFAULT_DISCARD_OLDEST;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(DISCARD_OLDEST_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        public bool DiscardOldest
        {
            get => _discardOldest;
            set => _discardOldest = value;
        }

        public const MonOpcUaClientDeadbandType DEFAULT_DEADBAND_TYPE = MonOpcUaClientDeadbandType.None;

        public const string DEADBAND_TYPE_DISPLAY_NAME = "Deadband Type";

        [MonAspectSettings(RelatedProperties = new[] {nameof(DeadbandType)})]
        private MonOpcUaClientDeadbandType _deadbandType = DEFAULT_DEADBAND_TYPE;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(DEADBAND_TYPE_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        public MonOpcUaClientDeadbandType DeadbandType
        {
            get => _deadbandType;
            set => _deadbandType = value;
        }

        /// <summary>
        /// The deadband value is a double with no range validators, so any double, including
        /// negatives, can be stored.
        /// </summary>
        public const double DEFAULT_DEADBAND_VALUE = 0;

        public const string DEADBAND_VALUE_DISPLAY_NAME = "Deadband Value";

        [MonAspectSettings(RelatedProperties = new[] {nameof(DeadbandValue)})]
        private double _deadBandValue = DEFAULT_DEADBAND_VALUE;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(DEADBAND_VALUE_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        public double DeadbandValue
        {
            get => _deadBandValue;
            set => _deadBandValue = value;
        }

        /// <summary>
        /// Defaults the data change trigger to StatusValue.
        /// </summary>
        public const MonOpcUaClientDataChangeTrigger DEFAULT_DATACHANGE_TRIGGER =
            MonOpcUaClientDataChangeTrigger.StatusValue;

        public const string DATACHANGE_TRIGGER_DISPLAY_NAME = "Data Change Trigger";

        [MonAspectSettings(RelatedProperties = new[] {nameof(DataChangeTrigger)})]
        private MonOpcUaClientDataChangeTrigger _dataChangeTrigger = DEFAULT_DATACHANGE_TRIGGER;

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(DATACHANGE_TRIGGER_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Monitored Items")]
        public MonOpcUaClientDataChangeTrigger DataChangeTrigger
        {
            get => _dataChangeTrigger;
            set => _dataChangeTrigger = value;
        }

        /// <summary>
        /// Defaults the used timestamp to Source.
        /// </summary>
        public const MonOpcUaClientTimestampSettings DEFAULT_TIMESTAMP_SETTINGS =
            MonOpcUaClientTimestampSettings.Source;

        public const string TIMESTAMP_SETTINGS_DISPLAY_NAME = "Used Timestamp";

        [MonAspectSettings(RelatedProperties = new[] {nameof(UsedTimestamp)})]
        private MonOpcUaClientTimestampSettings _timestampSettings = DEFAULT_TIMESTAMP_SETTINGS;

        /// <summary>
        /// Unlike the other settings, this property's caller-access attribute sets IsAllowed = true
        /// explicitly, and it appears in the "Parameters" subcategory rather than with the
        /// monitored items.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(TIMESTAMP_SETTINGS_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        public MonOpcUaClientTimestampSettings UsedTimestamp
        {
            get => _timestampSettings;
            set => _timestampSettings = value;
        }

        /// <summary>
        /// Re-applying interval default of 30, bounded by 0 and 3600; the display name gives the
        /// unit as seconds.
        /// </summary>
        public const uint DEFAULT_REAPPLYING_CHANGES = 30;

        public const uint MIN_RERAPPLYING_CHANGES = 0;
        public const uint MAX_RERAPPLYING_CHANGES = 3600;

        public const string RERAPPLYING_CHANGES_DISPLAY_NAME = "Re-applying Changes (s)";

        [MonAspectSettings(RelatedProperties = new[] {nameof(ReapplyingChanges)})]
        private uint _reapplyingChanges = DEFAULT_REAPPLYING_CHANGES;

        /// <summary>
        /// This uint property is checked by the same int-based range validators used for the other
        /// settings.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(RERAPPLYING_CHANGES_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        [MonIntGreaterThanValidation(FieldName = RERAPPLYING_CHANGES_DISPLAY_NAME, Second = MIN_RERAPPLYING_CHANGES)]
        [MonIntLessThanValidation(FieldName = RERAPPLYING_CHANGES_DISPLAY_NAME, Second = MAX_RERAPPLYING_CHANGES)]
        public uint ReapplyingChanges
        {
            get => _reapplyingChanges;
            set => _reapplyingChanges = value;
        }

        #endregion

        /// <summary>
        /// Should the device use subscription to update OpcUaClient device or should it poll a gateway
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(UPDATE_MODE_DISPLAY_NAME)]
        [Category("Subscription")]
        [MonSubCategory("Parameters")]
        public MonOpcUaClientUpdateMode UpdateMode
        {
            get => _updateMode;
            // The setter changes the base PollingMode as a side effect, so assigning UpdateMode is
            // not a plain field store.
            set
            {
                // Leaving Poll mode turns polling off first, so polling cannot stay on while the
                // device is in Subscription mode. Setting Poll does not turn polling back on;
                // PollingMode must be set separately.
                if (value != MonOpcUaClientUpdateMode.Poll)
                    PollingMode = MonPollingMode.Off;

                // The field is assigned only after PollingMode is updated, so during that update
                // UpdateMode still returns the previous mode.
                _updateMode = value;
            }
        }

        /// <summary>
        /// Upper bound shared by ItemsPerRequest and ItemsPerWrite; the base defaults of 200 lie
        /// well inside it.
        /// </summary>
        public const ushort MAX_ITEMS_PER_REQUEST = 9999;

        /// <summary>
        /// The override only adds the 9999 upper-bound validation and stores the value in the base
        /// property; the field name matches the base "items per read" label.
        /// </summary>
        [MonIntLessThanValidation(FieldName = IMonCommonCapacityDevice.ItemsPerReadDisplayName, Second = MAX_ITEMS_PER_REQUEST)]
        public override int ItemsPerRequest
        {
            get => base.ItemsPerRequest;
            set => base.ItemsPerRequest = value;
        }

        /// <summary>
        /// Adds the same 9999 cap for write batches and keeps storage in the base property.
        /// </summary>
        [MonIntLessThanValidation(FieldName = IMonCommonCapacityDevice.ItemsPerWriteDisplayName, Second = MAX_ITEMS_PER_REQUEST)]
        public override int ItemsPerWrite
        {
            get => base.ItemsPerWrite;
            set => base.ItemsPerWrite = value;
        }

        /// <summary>
        /// New devices start in Subscription mode, so IsSupportedPollingMode rejects On until
        /// UpdateMode is switched to Poll.
        /// </summary>
        public const MonOpcUaClientUpdateMode DEFAULT_UPDATE_MODE = MonOpcUaClientUpdateMode.Subscription;

        public const string UPDATE_MODE_DISPLAY_NAME = "Update Mode";

        /// <summary>
        /// Declared after the property that uses it; field initializers run before any constructor
        /// body whatever their position, so UpdateMode returns Subscription from the start.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(UpdateMode)})]
        private MonOpcUaClientUpdateMode _updateMode = DEFAULT_UPDATE_MODE;
    }
}
