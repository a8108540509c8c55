/*
 * Holds the GI, CI and Test service settings of the IEC 60870 device class: a schedule mode for
 * each service, an initialization choice for GI and CI, and an integer interval for CI and Test.
 * Each property reads and writes a private field of the partial class and does nothing else, apart
 * from skipping a write when the new value equals the old one. The attributes are what set the
 * properties apart: each one is marked with the UpdateDevice permission and caller access, and
 * each is grouped under "Services" with a "Periodic" or "Initialize" subcategory for display.
 */
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.IEC60870.Addresses;


namespace Briretec.Mos.Devices.IEC60870
{
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>, IMonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {

        #region GI Service

        /// <summary>
        /// The setter writes the field only when the value differs, and it raises no change
        /// notification either way, so assigning the current mode again has no effect at all.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("GI Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule GIMode
        {
            get { return this._giMode; }
            set
            {
                if (this._giMode != value)
                {
                    this._giMode = value;
                }
            }
        }

        /// <summary>
        /// GI and CI each have an initialization setting under the "Initialize" subcategory, while
        /// the Test service has only an interval and a mode.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("GI Initialization"), MonSubCategoryAttribute("Initialize")]
        public MonIEC60870Initialization GIInitialization
        {
            get { return this._giInitialization; }
            set
            {
                if (this._giInitialization != value)
                {
                    this._giInitialization = value;
                }
            }
        }
        
        #endregion
        
        #region CI Service

        /// <summary>
        /// The validation attributes name the bounds 1 and 10000000 and carry the display name as
        /// FieldName. The setter does not check these bounds itself, so a value such as 0 assigned
        /// straight to this property is stored unchanged.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [DisplayName("CI Interval")]
        [MonIntGreaterThanValidation(FieldName = "CI Interval", Second = 1)]
        [MonIntLessThanValidation(FieldName = "CI Interval", Second = 10000000)]
        [Category("Services"), MonSubCategoryAttribute("Periodic")]
        public int CIInterval
        {
            get { return this._ciInterval; }
            set
            {
                // The old and new values are copied to locals only for the comparison, which gives
                // the same result as comparing the field with value directly.
                var currentValue = this._ciInterval;
                var invokedValue = value;

                if (currentValue != invokedValue)
                {
                    this._ciInterval = invokedValue;
                }
            }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("CI Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule CIMode
        {
            get { return this._ciMode; }
            set
            {
                if (this._ciMode != value)
                {
                    this._ciMode = value;
                }
            }
        }

        /// <summary>
        /// Like the GI setting, the field is replaced only by a value that differs from the current
        /// one.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("CI Initialization"), MonSubCategoryAttribute("Initialize")]
        public MonIEC60870Initialization CIInitialization
        {
            get { return this._ciInitialization; }
            set
            {
                if (this._ciInitialization != value)
                {
                    this._ciInitialization = value;
                }
            }
        }

        #endregion

        #region Test Service

        /// <summary>
        /// The bounds and the unchecked setter are the same as for CIInterval: any int, including 0
        /// or a negative number, is stored when assigned directly.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [DisplayName("Test Interval")]
        [MonIntGreaterThanValidation(FieldName = "Test Interval", Second = 1)]
        [MonIntLessThanValidation(FieldName = "Test Interval", Second = 10000000)]
        [Category("Services"), MonSubCategoryAttribute("Periodic")]
        public int TestInterval
        {
            get { return this.testInterval; }
            set
            {
                var currentValue = this.testInterval;
                var invokedValue = value;

                if (currentValue != invokedValue)
                {
                    this.testInterval = invokedValue;
                }
            }
        }

        /// <summary>
        /// The Test schedule mode follows the same write-on-change rule as GIMode and CIMode.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("Test Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule TestMode
        {
            get { return this.testMode; }
            set
            {
                if (this.testMode != value)
                {
                    this.testMode = value;
                }
            }
        }

        #endregion
    }
}
