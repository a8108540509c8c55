using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata.Restrictions;
using System.Runtime.Serialization;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Devices.IEC60870
{
    [MonObjectMetadata(typeof(MonDeviceMetadata), "Iec60870Properties")]
    [MonAutoChange]
    [MonContext(typeof(MonIEC60870DevicePrototype))]
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> :
        MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>,
        IMonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {

        /// <summary>
        /// The range restriction allows values from 0 to int.MaxValue. The initializer repeats the
        /// MonDefaultValue constant so that a newly constructed object and the metadata default
        /// agree, and both must be changed together.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [Briretec.Mos.Core.Metadata.Restrictions.MonRange(0, int.MaxValue)]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(CommonConstDefaultValues.c_timeSyncIntervalParameter)]
        private int _timeSyncInterval = CommonConstDefaultValues.c_timeSyncIntervalParameter;

        /// <summary>
        /// This field has no initializer, unlike the other fields. It stays null until a value is
        /// assigned, whatever MonDefaultValue declares.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(CommonConstDefaultValues.c_defaultTimeZoneParameter)]
        private string? _deviceTimeZone;

        /// <summary>
        /// The initializer and MonDefaultValue name the same member, and they must stay identical
        /// so new objects match the declared default.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(MonIEC60870InitializationParameter.EnableStartDelay)]
        private MonIEC60870Initialization _timeSyncInitialization = MonIEC60870InitializationParameter.EnableStartDelay;

        /// <summary>
        /// Same range as _timeSyncInterval. The initializer must stay in step with MonDefaultValue
        /// here as well.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [Briretec.Mos.Core.Metadata.Restrictions.MonRange(0, int.MaxValue)]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(CommonConstDefaultValues.c_timeGIInterval)]
        private int _giInterval = CommonConstDefaultValues.c_timeGIInterval;


        /// <summary>
        /// DataMember carries no Name, so the field name is the serialized member name. Renaming
        /// any of these fields changes the stored data and breaks reading earlier data.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(MonIEC60870Schedule.Interval)]
        private MonIEC60870Schedule _giMode = MonIEC60870Schedule.Interval;


        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(MonIEC60870InitializationParameter.EnableGeneralInterrogation)]
        private MonIEC60870Initialization _giInitialization = MonIEC60870InitializationParameter.EnableGeneralInterrogation;


        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [Briretec.Mos.Core.Metadata.Restrictions.MonRange(0, int.MaxValue)]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(CommonConstDefaultValues.c_timeCIInterval)]
        private int _ciInterval = CommonConstDefaultValues.c_timeCIInterval;


        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(MonIEC60870Schedule.Interval)]
        private MonIEC60870Schedule _ciMode = MonIEC60870Schedule.Interval;


        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(MonIEC60870InitializationParameter.EnableCounterInterrogation)]
        private MonIEC60870Initialization _ciInitialization = MonIEC60870InitializationParameter.EnableCounterInterrogation;

        /// <summary>
        /// The range is 0 to 65535 (ushort.MaxValue), even though the value is stored as an int.
        /// Any value handed on from here therefore fits in two bytes.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(CommonConstDefaultValues.c_commonAddress)]
        [Briretec.Mos.Core.Metadata.Restrictions.MonRange(0, ushort.MaxValue)]
        private int _commonAddress = CommonConstDefaultValues.c_commonAddress;

        /// <summary>
        /// Reads are off unless this is explicitly set to true. The value is required even though
        /// it has a default.
        /// </summary>
        [MonProperty]
        [MonPropertyMetadata("Iec60870Properties")]
        [MonRequiredAttribute]
        [DataMember, MonDisplayName, MonDescription, MonDefaultValue(false)]
        private bool _enableReads = false;

      
        #region IMonIEC60870Device Implementation
        /// <summary>
        /// Device runtime representation
        /// </summary>
        [Ignore]
        public new TRTObject Runtime
        {
            get
            {
                // This throws InvalidCastException when the base runtime object is not a
                // TRTObject. Because "new" hides the base property, code holding a base-typed
                // reference gets the untyped runtime instead of this one.
                return (TRTObject)base.Runtime;
            }
        }


        /// <summary>
        /// Common address of the IEC60870-5-104 (nedded for time sync)
        /// </summary>
        [Ignore]
        public int? CommonAddressOptional
        {
            // The backing field is a plain int, so this nullable result always has a value and is
            // never null. The same holds for TimeSyncInterval, GIInterval and CIInterval.
            get { return _commonAddress; }
        }

        /// <summary>
        /// Interval between two time syncs in milliseconds (-1 disabled)
        /// </summary>
        [Ignore]
        public int? TimeSyncInterval
        {
            get { return _timeSyncInterval; }
        }

        /// <summary>
        /// Interval between two general interrogations (GI) in seconds (-1 disabled)
        /// </summary>
        [Ignore]
        public int? GIInterval
        {
            get { return _giInterval; }
        }

        /// <summary>
        /// Interval between two counter interrogations (CI) in seconds (-1 disabled)
        /// </summary>
        [Ignore]
        public int? CIInterval
        {
            get { return _ciInterval; }
        }

        /// <summary>
        /// Time zone of this opc ua device a string that is used to create a time zone info object for deviceTimeZone (e.g. "time")
        /// </summary>
        [Ignore]
        public string DeviceTimeZone
        {
            // The null-forgiving operator only silences the compiler warning. If _deviceTimeZone
            // was never assigned, this getter still returns null to callers.
            get { return _deviceTimeZone!; }
        }

        /// <summary>
        /// Initiate time sync on startup:
        /// (None: the feature is disabled
        /// EnableStartDelay: the system sends the command immediately after connection
        /// EnableStartTime: the system sends the command after a certain period of time)
        /// </summary>
        [Ignore]
        public MonIEC60870Initialization TimeSyncInitialization
        {
            get { return _timeSyncInitialization; }
        }

        /// <summary>
        /// Schedule the cyclical sending of the general interrogation command (GI) (disabled,
        /// with a fixed interval, or according to cron expression)
        /// </summary>
        [Ignore]
        public MonIEC60870Schedule GIMode
        {
            get { return _giMode; }
        }

        /// <summary>
        /// Initiate general interrogation (GI) on startup:
        /// (None: the feature is disabled,
        /// EnableStartDelay: the system sends the command immediately after connection,
        /// EnableStartTime: the system sends the command after a certain period of time)
        /// </summary>
        [Ignore]
        public MonIEC60870Initialization GIInitialization
        {
            get { return _giInitialization; }
        }

        /// <summary>
        /// Schedule the cyclical sending of the counter interrogation command (CI) (disabled,
        /// with a fixed interval, or according to cron expression)
        /// </summary>
        [Ignore]
        public MonIEC60870Schedule CIMode
        {
            get { return _ciMode; }
        }

        /// <summary>
        /// Initiate counter interrogation (CI) on startup
        /// (None: the feature is disabled,
        /// EnableStartDelay: the system sends the command immediately after connection,
        /// EnableStartTime: the system sends the command after a certain period of time)
        /// </summary>
        [Ignore]
        public MonIEC60870Initialization CIInitialization
        {
            get { return _ciInitialization; }
        }

        /// <summary>
        /// Enable reads
        /// </summary>
        [Ignore]
        public bool EnableReads
        {
            get { return _enableReads; }
        }
        #endregion
    }
}
