/*
 * Holds the master device's scalar communication settings. Public properties and private get/set
 * method pairs both read and write the same instance fields. CommonAddress, EnableReads,
 * DiscardOldest and CommandWaitTime carry permission, display and validation attributes. Time
 * sync, general interrogation, CI and test settings are read and written only through the private
 * methods. Because each public property and its matching private pair share one field, a value
 * stored by either path is what the other returns.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.IEC60870.Validation;
using Briretec.Mos.Devices.Metadata;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// Master IEC60870 Device
    /// </summary>
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> :
        MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>,
        IMonIEC60870Device

        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {
        #region Properties

        /// <summary>
        /// Common Address
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName("Common Address")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCommonAddressValidation]
        public int CommonAddress
        {
            get
            {
                return _commonAddress;
            }
            set
            {
                // The value is stored as given. MonCommonAddressValidation is declared on the
                // property, and this setter does no range check of its own.
                _commonAddress = value;
            }
        }

        /// <summary>
        /// Shares _enableReads with GetEnableReads and SetEnableReads, so a change made through
        /// either path is seen by the other.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName("Enable Reads")]
        [Category("General")]
        [MonSubCategory("Main")]
        public bool EnableReads
        {
            get
            {

                return _enableReads;
            }
            set
            {
                _enableReads = value;
            }
        }

        #region TimeSync

        /// <summary>
        /// RelatedProperties ties this private wrapper to the setting named TimeSyncMode.
        /// GetTimeSyncMode and SetTimeSyncMode go through this wrapper rather than touching
        /// timeSyncModeField directly, so both stay on the path that carries this attribute.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "TimeSyncMode" })]
        private MonIEC60870Schedule _timeSyncMode
        {
            get
            {
                return timeSyncModeField;
            }
            set
            {
                timeSyncModeField = value;
            }
        }

        /// <summary>
        /// Same pattern as _timeSyncMode. GetTimeSyncInterval and SetTimeSyncInterval reach
        /// timeSyncIntervalField only through this wrapper, which carries the TimeSyncInterval
        /// link.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "TimeSyncInterval" })]
        private int _timeSyncInterval
        {
            get
            {
                return timeSyncIntervalField;
            }
            set
            {
                timeSyncIntervalField = value;
            }
        }

        /// <summary>
        /// Wraps deviceTimeZoneField for GetDeviceTimeZone and SetDeviceTimeZone. The string is
        /// stored as given, and no format check is made here.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "DeviceTimeZone" })]
        private string _deviceTimeZone
        {
            get
            {
                return deviceTimeZoneField;
            }
            set
            {
                deviceTimeZoneField = value;
            }
        }

        #endregion TimeSync

        #region HighPriorityWithEnableReads

        /// <summary>
        /// Unlike the neighbouring properties, this one has no Category or MonSubCategory, so it is
        /// grouped separately in property views. It still needs the Update Device permission.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName("Discard oldest")]
        public bool DiscardOldest
        {
            get
            {
                return discardOldest;
            }

            set
            {
                // No validation attribute is declared on DiscardOldest, so either bool value is
                // stored unchanged.
                discardOldest = value;
            }
        }

        #endregion

        #region CommandTimeOut
        /// <summary>
        /// Setting this requires the Update Device permission, and both bounds checks below apply to
        /// every assignment through this property.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName("Command Timeout (ms)")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonIntGreaterThanValidation(FieldName = "Command Timeout (ms)", Second = 100L)]
        [MonIntLessThanValidation(FieldName = "Command Timeout (ms)", Second = (long)300 * 1000)]
        public int CommandWaitTime
        {
            get
            {
                return commandWaitTime;
            }
            // The declared bounds evaluate to 100 and 300000 ms. The upper bound is 300 * 1000
            // computed in long arithmetic, and 300000 ms is five minutes.
            set
            {
                commandWaitTime = value;
            }
        }

        #endregion CommandTimeOut
        #endregion

        #region Private methods

        private MonIEC60870Schedule GetTimeSyncMode()
        {
            return _timeSyncMode;
        }

        private void SetTimeSyncMode(MonIEC60870Schedule value)
        {
            _timeSyncMode = value;
        }

        private int GetTimeSyncInterval()
        {
            return _timeSyncInterval;
        }

        private void SetTimeSyncInterval(int value)
        {
            _timeSyncInterval = value;
        }

        private string GetDeviceTimeZone()
        {
            return _deviceTimeZone;
        }

        private void SetDeviceTimeZone(string value)
        {
            _deviceTimeZone = value;
        }

        /// <summary>
        /// Unlike the mode, interval and time zone accessors above, this reads
        /// _timeSyncInitialization directly, with no MonAspectSettings wrapper between them.
        /// </summary>
        private MonIEC60870Initialization GetTimeSyncInitialization()
        {
            return _timeSyncInitialization;
        }

        private void SetTimeSyncInitialization(MonIEC60870Initialization value)
        {
            _timeSyncInitialization = value;
        }

        /// <summary>
        /// GI interval, mode and initialization are kept in three separate members. Each setter
        /// updates only its own member, so changing the mode leaves the interval as it was.
        /// </summary>
        private int GetGiInterval()
        {
            return _giInterval;
        }

        private void SetGiInterval(int value)
        {
            _giInterval = value;
        }

        private MonIEC60870Schedule GetGiMode()
        {
            return _giMode;
        }

        private void SetGiMode(MonIEC60870Schedule value)
        {
            _giMode = value;
        }

        private MonIEC60870Initialization GetGiInitialization()
        {
            return _giInitialization;
        }

        private void SetGiInitialization(MonIEC60870Initialization value)
        {
            _giInitialization = value;
        }

        /// <summary>
        /// CI settings follow the same three-member layout as the GI settings. There is no
        /// cross-check between interval and mode.
        /// </summary>
        private int GetCiInterval()
        {
            return _ciInterval;
        }

        private void SetCiInterval(int value)
        {
            _ciInterval = value;
        }

        private MonIEC60870Schedule GetCiMode()
        {
            return _ciMode;
        }

        private void SetCiMode(MonIEC60870Schedule value)
        {
            _ciMode = value;
        }

        private MonIEC60870Initialization GetCiInitialization()
        {
            return _ciInitialization;
        }

        private void SetCiInitialization(MonIEC60870Initialization value)
        {
            _ciInitialization = value;
        }

        /// <summary>
        /// Test settings have an interval and a mode but no initialization accessor pair, unlike
        /// the time sync, GI and CI groups.
        /// </summary>
        private int GetTestInterval()
        {
            return testInterval;
        }

        private void SetTestInterval(int value)
        {
            testInterval = value;
        }

        private MonIEC60870Schedule GetTestMode()
        {
            return testMode;
        }

        private void SetTestMode(MonIEC60870Schedule value)
        {
            testMode = value;
        }

        private int GetCommonAddress()
        {
            return _commonAddress;
        }

        /// <summary>
        /// Writes _commonAddress directly. The MonCommonAddressValidation attribute belongs to the
        /// CommonAddress property and is not part of this call.
        /// </summary>
        private void SetCommonAddress(int value)
        {
            _commonAddress = value;
        }

        /// <summary>
        /// Returns the same field the EnableReads property getter returns, so the two always agree.
        /// </summary>
        private bool GetEnableReads()
        {
            return _enableReads;
        }

        /// <summary>
        /// This assigns the field directly, skipping the Update Device permission check on EnableReads.
        /// </summary>
        private void SetEnableReads(bool value)
        {
            _enableReads = value;
        }

        /// <summary>
        /// Returns discardOldest, the field also behind the DiscardOldest property.
        /// </summary>
        private bool GetDiscardOldest()
        {
            return discardOldest;
        }

        /// <summary>
        /// This assigns the field directly, skipping the Update Device permission check on DiscardOldest.
        /// </summary>
        private void SetDiscardOldest(bool value)
        {
            discardOldest = value;
        }

        /// <summary>
        /// Returns commandWaitTime, the value the CommandWaitTime property also exposes, in
        /// milliseconds as its display name states.
        /// </summary>
        private int GetCommandWaitTime()
        {
            return commandWaitTime;
        }

        /// <summary>
        /// Writes commandWaitTime directly. The greater-than-100 and less-than-300000 attributes
        /// belong to CommandWaitTime and are not part of this call.
        /// </summary>
        private void SetCommandWaitTime(int value)
        {
            commandWaitTime = value;
        }

        #endregion Private methods
    }

}
