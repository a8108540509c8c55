/*
 * Holds the configuration shared by IEC 60870 devices: time synchronization, GI and CI scheduling,
 * test and command timing, and how data address strings are parsed. Each public setting pairs a
 * backing field with a property whose setter stores a new value and raises a change notification
 * only when the value actually differs. Range limits and edit permissions are declared through
 * attributes rather than checked in the setters. The context constructor applies the subclass's
 * default for reads, while the stamp constructor leaves the field initializers as the only values
 * assigned here.
 */
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;

namespace Briretec.Mos.Devices.IEC60870
{
    [MonObjectMetadata(typeof(MonDeviceMetadata), "Iec60870Properties", null)]
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice>
        : MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>,
          IMonIEC60870Device, IMonCommonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {
        /// <summary>
        /// Default time synchronization runs on a schedule, while GI, CI and test modes below
        /// default to Disabled.
        /// </summary>
        public const MonIEC60870Schedule DEFAULT_TIME_SYNC_MODE = MonIEC60870Schedule.Periodically;
        public const int DEFAULT_TIME_SYNC_INTERVAL = 3600;
        public const string DEFAULT_DEVICE_TIME_ZONE = "LOCAL_TZ";
        public const MonIEC60870Initialization DEFAULT_TIME_SYNC_INITIALIZATION = MonIEC60870Initialization.ConnectReconnect;
        /// <summary>
        /// GI and CI default intervals match the time sync default of 3600; the unit is not fixed
        /// here.
        /// </summary>
        public const int DEFAULT_GI_INTERVAL = 3600;
        public const MonIEC60870Schedule DEFAULT_GI_MODE = MonIEC60870Schedule.Disabled;
        private MonIEC60870Schedule giModeSchedule;
        public const MonIEC60870Initialization DEFAULT_GI_INITIALIZATION = MonIEC60870Initialization.ConnectReconnect;
        public const int DEFAULT_CI_INTERVAL = 3600;
        public const MonIEC60870Schedule DEFAULT_CI_MODE = MonIEC60870Schedule.Disabled;
        private MonIEC60870Schedule ciModeSchedule;
        public const MonIEC60870Initialization DEFAULT_CI_INITIALIZATION = MonIEC60870Initialization.Disabled;
        private MonIEC60870Initialization ciInitializationData;
        public const int DEFAULT_COMMON_ADDRESS = 1;
        private bool enableReadsFlag;
        public const int DEFAULT_TEST_INTERVAL = 15;
        public const MonIEC60870Schedule DEFAULT_TEST_MODE = MonIEC60870Schedule.Disabled;
        private MonIEC60870Schedule testMode;
        public const bool DEFAULT_DISCARD_OLDEST = false;
        private bool discardOldest;
        /// <summary>
        /// From the "(ms)" in its display name, the 15000 default is 15 seconds, inside the 100 to
        /// 300000 range declared below.
        /// </summary>
        public const int DEFAULT_COMMAND_WAIT_TIME = 15000;
        public const int DEFAULT_REQUEST_TIMEOUT = 3000;
        public const string TIME_SYNC_MODE_DISPLAY_NAME = "Time Sync Mode";
        public const string TIME_SYNC_INTERVAL_DISPLAY_NAME = "Time Sync Interval";
        /// <summary>
        /// Limits referenced by the validation attributes on TimeSyncInterval; the setter itself
        /// does not enforce them.
        /// </summary>
        public const int MIN_TIME_SYNC_INTERVAL = 1;
        public const int MAX_TIME_SYNC_INTERVAL = 10000000;
        public const string DEVICE_TIME_ZONE_DISPLAY_NAME = "Device Time Zone";
        public const string TIME_SYNC_INITIALIZATION_DISPLAY_NAME = "Time Sync Initialization";
        /// <summary>
        /// One pair of limits is shared by the GI and CI interval validations.
        /// </summary>
        public const int MAX_GI_CI_INTERVAL = 10000000;
        public const int MIN_GI_CI_INTERVAL = 1;
        public const string GI_INTERVAL_DISPLAY_NAME = "GI Interval";
        public const string GI_MODE_DISPLAY_NAME = "GI Mode";
        public const string GI_INITIALIZATION_DISPLAY_NAME = "GI Initialization";
        public const string CI_INTERVAL_DISPLAY_NAME = "CI Interval";
        public const string CI_MODE_DISPLAY_NAME = "CI Mode";
        public const string CI_INITIALIZATION_DISPLAY_NAME = "CI Initialization";
        public const string TEST_INTERVAL_DISPLAY_NAME = "Test Interval";
        public const string TEST_MODE_DISPLAY_NAME = "Test Mode";
        public const string COMMON_ADDRESS_DISPLAY_NAME = "Common Address";
        public const string ENABLE_READS_DISPLAY_NAME = "Enable Reads";
        public const string COMMAND_WAIT_TIME_DISPLAY_NAME = "Command Timeout (ms)";
        public const int MIN_COMMAND_WAIT_TIME = 100;
        public const int MAX_COMMAND_WAIT_TIME = 300000;

        /// <summary>
        /// Each concrete device supplies this value; only the context constructor applies it,
        /// through EnableReads.
        /// </summary>
        protected abstract bool DefaultEnableReads { get; }

        /// <summary>
        /// One parser per device instance; every address string passed to ParseAddressCore goes
        /// through it with the caller's settings.
        /// </summary>
        private readonly MonIEC60870DataAddressParser _parser = new MonIEC60870DataAddressParser();
        private MonIEC60870Schedule timeSyncModeField = DEFAULT_TIME_SYNC_MODE;
        private int timeSyncIntervalField = DEFAULT_TIME_SYNC_INTERVAL;
        private string deviceTimeZoneField = DEFAULT_DEVICE_TIME_ZONE;
        private MonIEC60870Initialization timeSyncInitializationData = DEFAULT_TIME_SYNC_INITIALIZATION;
        private int giIntervalValue = DEFAULT_GI_INTERVAL;
        private MonIEC60870Initialization giInitializationData = DEFAULT_GI_INITIALIZATION;
        private int ciIntervalValue = DEFAULT_CI_INTERVAL;
        private int commonAddressValue = DEFAULT_COMMON_ADDRESS;
        private int testInterval = DEFAULT_TEST_INTERVAL;
        private int commandWaitTime = DEFAULT_COMMAND_WAIT_TIME;

        /// <summary>
        /// Sets EnableReads after the base constructor has run, so the subclass default is in place
        /// before the device is used.
        /// </summary>
        protected MonIEC60870Device(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            EnableReads = DefaultEnableReads;
        }

        /// <summary>
        /// Does not assign EnableReads, so the fields keep their initializer values unless other
        /// code sets them.
        /// </summary>
        protected MonIEC60870Device(MonTextId id, MonObjectStamp stamp, TSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        /// <summary>
        /// Every mode other than Always is rejected here with the hint "Not supported"; Always is
        /// passed on to the base class, which can still reject it and supply its own hint.
        /// </summary>
        public override bool IsSupportedPollingMode(MonPollingMode mode, out string hint)
        {
            if (mode != MonPollingMode.Always)
            {
                hint = "Not supported";
                return false;
            }

            return base.IsSupportedPollingMode(mode, out hint);
        }

        /// <summary>
        /// Devices of this family default to WriteAll as their write mode.
        /// </summary>
        protected override MonWriteMode DefaultWriteMode => MonWriteMode.WriteAll;

        /// <summary>
        /// Supplies DEFAULT_REQUEST_TIMEOUT (3000) as the base class's default request timeout.
        /// </summary>
        protected override int DefaultRequestTimeout => DEFAULT_REQUEST_TIMEOUT;

        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            return _parser.Parse(str, settings);
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(TIME_SYNC_MODE_DISPLAY_NAME)]
        [Category("Services")]
        [MonSubCategory("Periodic")]
        public MonIEC60870Schedule TimeSyncMode
        {
            get => timeSyncModeField;

            set
            {
                // Comparing first means assigning the current mode again raises no property change
                // notification.
                if (value != timeSyncModeField)
                {
                    timeSyncModeField = value;
                    OnMonPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Declares the allowed range from MIN_TIME_SYNC_INTERVAL to MAX_TIME_SYNC_INTERVAL;
        /// whether the bounds are inclusive depends on these attributes.
        /// </summary>
        [MonIntLessThanValidation(FieldName = TIME_SYNC_INTERVAL_DISPLAY_NAME, Second = MAX_TIME_SYNC_INTERVAL)]
        [MonIntGreaterThanValidation(FieldName = TIME_SYNC_INTERVAL_DISPLAY_NAME, Second = MIN_TIME_SYNC_INTERVAL)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(TIME_SYNC_INTERVAL_DISPLAY_NAME)]
        [Category("Services")]
        [MonSubCategory("Periodic")]
        public int TimeSyncInterval
        {
            get => timeSyncIntervalField;

            set
            {
                // With the default 3600 stored, setting 3600 again is a no-op, while 7200 is
                // stored and raises one notification.
                if (value != timeSyncIntervalField)
                {
                    timeSyncIntervalField = value;
                    OnMonPropertyChanged();
                }
            }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(DEVICE_TIME_ZONE_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string DeviceTimeZone
        {
            get => deviceTimeZoneField;

            set
            {
                // AreEqual is used for the string comparison, and the time zone check runs only
                // when the value changes, so reassigning the current zone is never re-validated.
                if (!AreEqual(value, deviceTimeZoneField))
                {
                    // Validation runs before assignment, so a rejected zone throws and leaves the
                    // old value and listeners untouched; the initial "LOCAL_TZ" is never passed
                    // through this check.
                    MonExceptionHelper.ThrowIfTimeZone(GlobalServices.StaticServices.DateTimeConverter, value);
                    deviceTimeZoneField = value;
                    OnMonPropertyChanged();
                }
            }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(TIME_SYNC_INITIALIZATION_DISPLAY_NAME)]
        [Category("Services")]
        [MonSubCategory("Initialize")]
        public MonIEC60870Initialization TimeSyncInitialization
        {
            get => timeSyncInitializationData;

            set
            {
                // Same change-only pattern as the other settings: an unchanged initialization
                // choice is ignored silently.
                if (value != timeSyncInitializationData)
                {
                    timeSyncInitializationData = value;
                    OnMonPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Limits come from MIN_GI_CI_INTERVAL and MAX_GI_CI_INTERVAL, so GI and CI intervals
        /// accept the same range.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName(GI_INTERVAL_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = GI_INTERVAL_DISPLAY_NAME, Second = MIN_GI_CI_INTERVAL)]
        [MonIntLessThanValidation(FieldName = GI_INTERVAL_DISPLAY_NAME, Second = MAX_GI_CI_INTERVAL)]
        [Category("Services")]
        [MonSubCategory("Periodic")]
        public int GIInterval
        {
            get => giIntervalValue;

            set
            {
                // Stores a new GI interval and notifies listeners once; like the other setters, it
                // does no range check of its own.
                if (value != giIntervalValue)
                {
                    giIntervalValue = value;
                    OnMonPropertyChanged();
                }
            }
        }
    }
}
