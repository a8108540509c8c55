/*
 * Defines a security role: a text-identified object that stores one permission-flag value for each
 * area of the system, plus a separate set of client access flags for six of those areas. Roles are
 * made in one of two ways. The public constructor gives a new role full general permissions and a
 * basic set of client access flags. CreateAdminRole builds the predefined superuser role with
 * every set equal to All and marks it unchanged. The role with the superuser ID reports itself as
 * static, and IsSuperRole makes the same ID comparison. Prototypes and runtime roles are new
 * objects built from the role each time they are requested.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// The metadata attribute points property display and ordering at the "RoleProperties" and
    /// "RolePropertiesOrder" names. Each permission property is guarded by
    /// MonSecurityPermissions.UpdateRole.
    /// </summary>
    [DisplayName("Role")]
    [MonObjectMetadata(typeof(MonObjectMetadata), "RoleProperties", "RolePropertiesOrder")]
    public sealed class MonRole : MonTextIdObject<MonSecurityManager, Runtime.MonRuntimeRole, MonRolePrototype>, IMonCommonRole, IMonIndexInfoProvider
    {
        #region Constants

        /// <summary>
        /// This is the text of the superuser role's ID. It is used by SuperUserRoleId and by
        /// CreateAdminRole, so both always refer to the same name.
        /// </summary>
        public const string SUPERUSER_ROLE_ID = "Administrator"; 

        #endregion //Constants

        #region Fields

        /// <summary>
        /// Each backing field lists its wrapping property by name in RelatedProperties. The strings
        /// are written out by hand and match the property names exactly, so renaming a property
        /// means updating the matching string here.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "SecurityPermissions" })]
        private MonSecurityPermissions _securityPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "GeneralPermissions" })]
        private MonGeneralPermissions _generalPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "Description" })]
        private string _description;
        [MonAspectSettings(RelatedProperties = new string[] { "DevicePermissions" })]
        private MonDevicePermissions _devicePermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "TagPermissions" })]
        private MonTagPermissions _tagPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "OpcUaPermissions" })]
        private MonOpcUaPermissions _opcUaPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "TimeSeriesPermissions" })]
        private MonTimeSeriesPermissions _timeSeriesPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "StorePermissions" })]
        private MonStorePermissions _storePermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "ScriptPermissions" })]
        private MonScriptPermissions _scriptPermissions;
        /// <summary>
        /// The six client access fields all use the MonClientAccessPermissions type, one per area.
        /// The public constructor starts every one of them from the same basic combination.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "SecurityClientPermissions" })]
        private MonClientAccessPermissions _securityClientPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "DeviceClientPermissions" })]
        private MonClientAccessPermissions _deviceClientPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "TagClientPermissions" })]
        private MonClientAccessPermissions _tagClientPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "TimeSeriesClientPermissions" })]
        private MonClientAccessPermissions _timeSeriesClientPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "StoreClientPermissions" })]
        private MonClientAccessPermissions _storeClientPermissions;
        [MonAspectSettings(RelatedProperties = new string[] { "ScriptClientPermissions" })]
        private MonClientAccessPermissions _scriptClientPermissions;

        #endregion //Fields

        #region Constructors, Destructor, Initialization 

        /// <summary>
        /// Builds the predefined superuser role for the given uuid. The stamp pairs that uuid with
        /// the serial number registered for the superuser ID. Every domain permission set and all
        /// six client access sets are passed as All. Its tracking state is set to unchanged only
        /// after the constructor has assigned all the values.
        /// </summary>
        internal static MonRole CreateAdminRole(Guid uuid)
        {
            // The lookup is keyed by SuperUserRoleId.Text, which holds the same text as
            // SUPERUSER_ROLE_ID. The predefined serial number therefore belongs to the same ID
            // that the role is built with below.
            var predefinedSerialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(SuperUserRoleId.Text);
            var stamp = new MonObjectStamp(uuid, predefinedSerialNumber);
            var result = new MonRole(new MonTextId(SUPERUSER_ROLE_ID), stamp, MonGeneralPermissions.All, MonSecurityPermissions.All, MonDevicePermissions.All, MonTagPermissions.All, MonOpcUaPermissions.All, MonTimeSeriesPermissions.All, MonStorePermissions.All, MonScriptPermissions.All, MonClientAccessPermissions.All, MonClientAccessPermissions.All, MonClientAccessPermissions.All, MonClientAccessPermissions.All, MonClientAccessPermissions.All, MonClientAccessPermissions.All);
            result.State.SetAsUnchanged();
            return result;
        }

        #endregion //Constructors, Destructor, Initialization

        #region Properties

        /// <summary>
        /// This is a shared ID instance. IsStatic and IsSuperRole both compare role IDs against it.
        /// </summary>
        public static readonly MonTextId SuperUserRoleId = new MonTextId(SUPERUSER_ROLE_ID);

        /// <summary>
        /// Only the role whose ID equals the superuser ID returns true. Any other name returns
        /// false, even when the role holds All in every permission set.
        /// </summary>
        public override bool IsStatic
        {
            get { return this.ID == SuperUserRoleId; }
        }

        /// <summary>
        /// ID is re-declared here only to attach the update permission, role-ID validation and
        /// display attributes. Reading and writing go straight through to the base class.
        /// </summary>
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonCallerAccess(IsAllowed = true)]
        [MonRoleIdValidation]
        [Category("*")]
        [DisplayName("Name")]
        public override MonTextId ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Security permissions")]
        [Category("Security")]
        public MonSecurityPermissions SecurityPermissions
        {
            get { return this._securityPermissions; }
            // When the new value equals the current one, the setter returns before writing the
            // field. The same early return is used by the General, Device, Tag, OPC UA and Time
            // Series setters.
            set { if (value == this.SecurityPermissions) return; this._securityPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("General permissions")]
        [Category("General")]
        public MonGeneralPermissions GeneralPermissions
        {
            get { return this._generalPermissions; }
            set { if (value == this.GeneralPermissions) return; this._generalPermissions = value; }
        }

        /// <summary>
        /// The 512-character limit is declared through the validation attribute, not checked in the
        /// setter. The setter stores any value, including null, which is also the value a role
        /// built by either constructor starts with.
        /// </summary>
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonCallerAccess(IsAllowed = true)]
        [MonMaximumLengthValidation(FieldName = "Description", MaximumLength = 512)]
        [DisplayName("Description")]
        [Category("*")]
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Device permissions")]
        [Category("Devices")]
        public MonDevicePermissions DevicePermissions
        {
            get { return this._devicePermissions; }
            set { if (value == this.DevicePermissions) return; this._devicePermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Tag permissions")]
        [Category("Tags")]
        public MonTagPermissions TagPermissions
        {
            get { return this._tagPermissions; }
            set { if (value == this.TagPermissions) return; this._tagPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("OPC UA permissions")]
        [Category("OPC UA")]
        public MonOpcUaPermissions OpcUaPermissions
        {
            get { return this._opcUaPermissions; }
            set { if (value == this.OpcUaPermissions) return; this._opcUaPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Time series permissions")]
        [Category("Time Series")]
        public MonTimeSeriesPermissions TimeSeriesPermissions
        {
            get { return this._timeSeriesPermissions; }
            set { if (value == this.TimeSeriesPermissions) return; this._timeSeriesPermissions = value; }
        }

        /// <summary>
        /// Unlike the permission setters above, this setter and every setter after it write the
        /// field without comparing it to the current value first.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Store permissions")]
        [Category("Stores")]
        public MonStorePermissions StorePermissions
        {
            get { return this._storePermissions; }
            set { this._storePermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Script permissions")]
        [Category("Scripts")]
        public MonScriptPermissions ScriptPermissions
        {
            get { return this._scriptPermissions; }
            set { this._scriptPermissions = value; }
        }

        /// <summary>
        /// Client access permissions for the security area are kept apart from SecurityPermissions
        /// and have their own MonClientAccessPermissions value.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Security client permissions")]
        [Category("Security")]
        public MonClientAccessPermissions SecurityClientPermissions
        {
            get { return this._securityClientPermissions; }
            set { this._securityClientPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Device client permissions")]
        [Category("Devices")]
        public MonClientAccessPermissions DeviceClientPermissions
        {
            get { return this._deviceClientPermissions; }
            set { this._deviceClientPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Tag client permissions")]
        [Category("Tags")]
        public MonClientAccessPermissions TagClientPermissions
        {
            get { return this._tagClientPermissions; }
            set { this._tagClientPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Time series client permissions")]
        [Category("Time Series")]
        public MonClientAccessPermissions TimeSeriesClientPermissions
        {
            get { return this._timeSeriesClientPermissions; }
            set { this._timeSeriesClientPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Store client permissions")]
        [Category("Stores")]
        public MonClientAccessPermissions StoreClientPermissions
        {
            get { return this._storeClientPermissions; }
            set { this._storeClientPermissions = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonSecurityPermissions.UpdateRole)]
        [MonRolePermissionsValidation()]
        [DisplayName("Script client permissions")]
        [Category("Scripts")]
        public MonClientAccessPermissions ScriptClientPermissions
        {
            get { return this._scriptClientPermissions; }
            set { this._scriptClientPermissions = value; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Every call throws NotSupportedException. Any path that delivers child-collection change
        /// notifications to a role will fail at this point.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call returns a new prototype built from this role and the given settings. Nothing
        /// is cached between calls.
        /// </summary>
        public override MonRolePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRolePrototype(this, settings);
        }

        /// <summary>
        /// A null role throws ArgumentNullException. Otherwise the result is true only when the
        /// role's ID equals SuperUserRoleId, which is the same test that IsStatic makes.
        /// </summary>
        public static bool IsSuperRole(MonRole role)
        {
            if (role == null) throw new ArgumentNullException("role");
            return role.ID == SuperUserRoleId;
        }

        #region PrivateMembers //Factory methods

        /// <summary>
        /// Each call wraps this role in a new runtime role.
        /// </summary>
        protected override Runtime.MonRuntimeRole GetRuntimeInstanceImpl()
        {
            return new Runtime.MonRuntimeRole(this);
        }

        #endregion //PrivateMembers

        #endregion //Methods

        /// <summary>
        /// GeneralPermissions is set to All. The eight OR'd flags below become the value of all six
        /// client access sets. The Security, Device, Tag, OPC UA, Time Series, Store and Script
        /// permission fields are never assigned here, so they keep the default value of their enum
        /// type. Description stays null.
        /// </summary>
        public MonRole(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)  
        {
            this.GeneralPermissions = MonGeneralPermissions.All;

            // The flags are combined with bitwise OR. A client holding this value has exactly
            // these eight flags, and no flag outside the list is set.
            var basicClientPermissions = MonClientAccessPermissions.ReadValue | MonClientAccessPermissions.WriteValue | MonClientAccessPermissions.Browsing | MonClientAccessPermissions.ReadDiagnostic | MonClientAccessPermissions.WriteDiagnostic | MonClientAccessPermissions.Execute | MonClientAccessPermissions.ReadSetting | MonClientAccessPermissions.ReadHistory;

            this.SecurityClientPermissions = basicClientPermissions;
            this.DeviceClientPermissions = basicClientPermissions;
            this.TagClientPermissions = basicClientPermissions;
            this.TimeSeriesClientPermissions = basicClientPermissions;
            this.StoreClientPermissions = basicClientPermissions;
            this.ScriptClientPermissions = basicClientPermissions;
        }

        /// <summary>
        /// Takes every permission set explicitly, with no context or instance options.
        /// CreateAdminRole relies on it to give the superuser role All everywhere.
        /// </summary>
        protected MonRole(MonTextId id, MonObjectStamp stamp, MonGeneralPermissions generalPermissions, MonSecurityPermissions securityPermissions, MonDevicePermissions devicePermissions, MonTagPermissions tagPermissions, MonOpcUaPermissions opcUaPermissions, MonTimeSeriesPermissions timeSeriesPermissions, MonStorePermissions storePermissions, MonScriptPermissions scriptPermissions, MonClientAccessPermissions securityClientPermissions, MonClientAccessPermissions deviceClientPermissions, MonClientAccessPermissions tagClientPermissions, MonClientAccessPermissions timeSeriesClientPermissions, MonClientAccessPermissions storeClientPermissions, MonClientAccessPermissions scriptClientPermissions)
            : base(id, stamp) 
        { 
            // The values are assigned through the properties rather than the fields. Each
            // assignment therefore goes through the same setters, including their early return on
            // equal values, as any later edit.
            this.GeneralPermissions = generalPermissions;
            this.SecurityPermissions = securityPermissions;
            this.DevicePermissions = devicePermissions;
            this.TagPermissions = tagPermissions;
            this.OpcUaPermissions = opcUaPermissions;
            this.TimeSeriesPermissions = timeSeriesPermissions;
            this.StorePermissions = storePermissions;
            this.ScriptPermissions = scriptPermissions;
            this.SecurityClientPermissions = securityClientPermissions;
            this.DeviceClientPermissions = deviceClientPermissions;
            this.TagClientPermissions = tagClientPermissions;
            this.TimeSeriesClientPermissions = timeSeriesClientPermissions;
            this.StoreClientPermissions = storeClientPermissions;
            this.ScriptClientPermissions = scriptClientPermissions;
        }
    }
}
