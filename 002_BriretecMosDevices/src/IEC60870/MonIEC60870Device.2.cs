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
    [MonObjectMetadata(typeof(MonDeviceMetadata), "Iec60870Properties")]
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>, IMonIEC60870Device
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeIEC60870Device
        where TPrototype : IMonIEC60870DevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonIEC60870SubDevice
    {

        #region GI Service

        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("GI Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule GIMode
        {
            get { return this.GIModeField; }
            // If the stored value is tracked and unchanged since load, every assignment is
            // silently dropped, including null. The value can only be replaced while it is
            // untracked or already modified.
            set
            {
                // Do not allow changes if already set on store.
                if (this.GIModeField != null)
                    if (this.GIModeField.IsBeingTracked && this.GIModeField.TrackingState == TrackingState.Unchanged)
                        return;

                // Null and non-null are handled separately, so assigning null when the field is
                // already null is a no-op rather than a write.
                MonIEC60870Schedule invokedValue = value;

                if (invokedValue != null)
                {
                    bool flag = this.GIModeField == null;
                    if (flag)
                    {
                        this.GIModeField = invokedValue;
                    }
                    else
                    {
                        // Values that match within the schedule's own tolerance count as
                        // unchanged, so the field keeps its existing instance and no change is
                        // recorded for a near-identical schedule.
                        bool flag2 = this.GIModeField.EqualsWithEpsilon(invokedValue);
                        if (flag2)
                        {
                            return;
                        }
                        else
                        {
                            this.GIModeField = invokedValue;
                        }
                    }
                }
                else
                {
                    // Clearing happens only when a value exists. Clearing an already null field
                    // returns without touching it.
                    bool flag = this.GIModeField != null;
                    if (flag)
                    {
                        this.GIModeField = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("GI Initialization"), MonSubCategoryAttribute("Initialize")]
        public MonIEC60870Initialization GIInitialization
        {
            get { return this.GIInitializationField; }
            // Same guard as GI Mode: a tracked, unchanged initialization setting on the store
            // ignores every assignment, including null.
            set
            {
                // Do not allow changes if already set on store.
                if (this.GIInitializationField != null)
                    if (this.GIInitializationField.IsBeingTracked && this.GIInitializationField.TrackingState == TrackingState.Unchanged)
                        return;

                MonIEC60870Initialization invokedValue = value;

                if (invokedValue != null)
                {
                    bool flag = this.GIInitializationField == null;
                    if (flag)
                    {
                        this.GIInitializationField = invokedValue;
                    }
                    else
                    {
                        // An initialization equal within epsilon is treated as no change and the
                        // current instance is kept.
                        bool flag2 = this.GIInitializationField.EqualsWithEpsilon(invokedValue);
                        if (flag2)
                        {
                            return;
                        }
                        else
                        {
                            this.GIInitializationField = invokedValue;
                        }
                    }
                }
                else
                {
                    bool flag = this.GIInitializationField != null;
                    if (flag)
                    {
                        this.GIInitializationField = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        
        #endregion
        
        #region CI Service

        /// <summary>
        /// The interval must lie strictly between 1 and 10000000 by the validation attributes. The
        /// setter itself does not check the range, so out-of-range values are stored and caught
        /// only when validation runs.
        /// </summary>
        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [DisplayName("CI Interval")]
        [MonIntGreaterThanValidation(FieldName = "CI Interval", Second = 1)]
        [MonIntLessThanValidation(FieldName = "CI Interval", Second = 10000000)]
        [Category("Services"), MonSubCategoryAttribute("Periodic")]
        public int CIInterval
        {
            get { return this.CIIntervalField; }
            // The setter has no store guard, unlike the schedule properties, so an interval can
            // change even when the device is tracked and unchanged.
            set
            {
                var currentValue = this.CIIntervalField;
                var invokedValue = value;

                // The field is written only on a real change, so reassigning the same interval
                // leaves it untouched.
                if (currentValue != invokedValue)
                {
                    this.CIIntervalField = invokedValue;
                }
            }
        }

        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("CI Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule CIMode
        {
            get { return this.CIModeField; }
            // A tracked, unchanged CI schedule blocks all assignments, so it can only change while
            // untracked or already modified.
            set
            {
                // Do not allow changes if already set on store.
                if (this.CIModeField != null)
                    if (this.CIModeField.IsBeingTracked && this.CIModeField.TrackingState == TrackingState.Unchanged)
                        return;

                MonIEC60870Schedule invokedValue = value;

                if (invokedValue != null)
                {
                    bool flag = this.CIModeField == null;
                    if (flag)
                    {
                        this.CIModeField = invokedValue;
                    }
                    else
                    {
                        // A schedule equal within epsilon keeps the existing instance.
                        bool flag2 = this.CIModeField.EqualsWithEpsilon(invokedValue);
                        if (flag2)
                        {
                            return;
                        }
                        else
                        {
                            this.CIModeField = invokedValue;
                        }
                    }
                }
                else
                {
                    bool flag = this.CIModeField != null;
                    if (flag)
                    {
                        this.CIModeField = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("CI Initialization"), MonSubCategoryAttribute("Initialize")]
        public MonIEC60870Initialization CIInitialization
        {
            get { return this.CIInitializationField; }
            // A tracked, unchanged CI initialization ignores every assignment, including null.
            set
            {
                // Do not allow changes if already set on store.
                if (this.CIInitializationField != null)
                    if (this.CIInitializationField.IsBeingTracked && this.CIInitializationField.TrackingState == TrackingState.Unchanged)
                        return;

                MonIEC60870Initialization invokedValue = value;

                if (invokedValue != null)
                {
                    bool flag = this.CIInitializationField == null;
                    if (flag)
                    {
                        this.CIInitializationField = invokedValue;
                    }
                    else
                    {
                        // An equal-within-epsilon initialization counts as unchanged and the
                        // current instance stays.
                        bool flag2 = this.CIInitializationField.EqualsWithEpsilon(invokedValue);
                        if (flag2)
                        {
                            return;
                        }
                        else
                        {
                            this.CIInitializationField = invokedValue;
                        }
                    }
                }
                else
                {
                    bool flag = this.CIInitializationField != null;
                    if (flag)
                    {
                        this.CIInitializationField = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        #endregion

        #region Test Service

        /// <summary>
        /// Same range as CI Interval: valid values are strictly greater than 1 and less than
        /// 10000000, enforced only by validation and not by the setter.
        /// </summary>
        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [DisplayName("Test Interval")]
        [MonIntGreaterThanValidation(FieldName = "Test Interval", Second = 1)]
        [MonIntLessThanValidation(FieldName = "Test Interval", Second = 10000000)]
        [Category("Services"), MonSubCategoryAttribute("Periodic")]
        public int TestInterval
        {
            get { return this.TestIntervalField; }
            set
            {
                var currentValue = this.TestIntervalField;
                var invokedValue = value;

                // The field is written only when the value differs.
                if (currentValue != invokedValue)
                {
                    this.TestIntervalField = invokedValue;
                }
            }
        }

        [MonPermission(MonDevicePermissions.IEC70_GI)]
        [MonCallerAccess()]
        [Category("Services"), DisplayName("Test Mode"), MonSubCategoryAttribute("Periodic")]
        public MonIEC60870Schedule TestMode
        {
            get { return this.TestModeField; }
            // A tracked, unchanged Test schedule silently rejects new values and null alike.
            set
            {
                // Do not allow changes if already set on store.
                if (this.TestModeField != null)
                    if (this.TestModeField.IsBeingTracked && this.TestModeField.TrackingState == TrackingState.Unchanged)
                        return;

                MonIEC60870Schedule invokedValue = value;

                if (invokedValue != null)
                {
                    bool flag = this.TestModeField == null;
                    if (flag)
                    {
                        this.TestModeField = invokedValue;
                    }
                    else
                    {
                        // A schedule equal within epsilon to the current one is ignored.
                        bool flag2 = this.TestModeField.EqualsWithEpsilon(invokedValue);
                        if (flag2)
                        {
                            return;
                        }
                        else
                        {
                            this.TestModeField = invokedValue;
                        }
                    }
                }
                else
                {
                    bool flag = this.TestModeField != null;
                    if (flag)
                    {
                        this.TestModeField = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        #endregion
    }
}
