using System;
using System.ComponentModel;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.Metadata;


namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// Base class of the tagset store providers, holding the options for the metadata tags to add 
    /// and for the automatic database creation.
    /// </summary>
    /// <see cref="MonDatabaseStoreProvider{TRuntime,TPrototype}" />
    /// <seealso cref="IMonTagsetStoreProvider" />
    /// <typeparam name="TRuntime">The type of the t runtime.</typeparam>
    /// <typeparam name="TPrototype">The type of the t prototype.</typeparam>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "TagsetStoreProviderGeneric2Properties", null)]
    public abstract class MonTagsetStoreProvider<TRuntime, TPrototype> : MonDatabaseStoreProvider<TRuntime, TPrototype>, IMonTagsetStoreProvider
        where TRuntime : IMonRuntimeStoreProvider
        where TPrototype : IMonTagsetStoreProviderPrototype
    {

        //=================================================================================================================================
        #region Public Constants

        /// <summary>
        /// The default value for the server UID tag creation
        /// </summary>
        public const bool DEFAULT_ADD_SERVER_UID_TAG = false;

        /// <summary>
        /// The default value for the store UID tag creation
        /// </summary>
        public const bool DEFAULT_ADD_STORE_UID_TAG = false;

        /// <summary>
        /// The default value for the time series UID tag creation
        /// </summary>
        public const bool DEFAULT_ADD_TIME_SERIES_UID_TAG = false;

        /// <summary>
        /// The default value for the time series path tag creation
        /// </summary>
        public const bool DEFAULT_ADD_TIME_SERIES_PATH_TAG = false;

        /// <summary>
        /// The default value for the time series comment tag creation
        /// </summary>
        public const bool DEFAULT_ADD_TIME_SERIES_COMMENT_TAG = false;

        /// <summary>
        /// The default value for the auto database creation
        /// </summary>
        public const bool DEFAULT_AUTO_DATABASE_CREATION = true;

        /// <summary>
        /// The default value for the hostname tag creation
        /// </summary>
        public const bool DEFAULT_ADD_HOSTNAME = false;

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string ADD_SERVER_UID_TAG_DISPLAY_NAME = "Use Server UID Tag";

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string ADD_STORE_UID_TAG_DISPLAY_NAME = "Use Store UID Tag";

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string ADD_TIME_SERIES_UID_TAG_DISPLAY_NAME = "Use Time Series UID Tag";

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string ADD_TIME_SERIES_PATH_DISPLAY_NAME = "Use Time Series Path Tag";

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string ADD_TIME_SERIES_COMMENT_TAG_DISPLAY_NAME = "Use Time Series Comment Tag";

        /// <summary>
        /// Display name for this option in the UI
        /// </summary>
        public const string AUTO_DATABASE_CREATION_DISPLAY_NAME = "Auto Database Creation";

        /// <summary>
        /// Display name for this option in the UI 
        /// </summary>
        public const string ADD_HOSTNAME_DISPLAY_NAME = "Use Hostname Tag";


        #endregion // Public Constants

        //=================================================================================================================================
        #region Private Members


        /// <summary>
        /// Private member for AddServerUidTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddServerUidTag) })]
        private bool _addServerUidTag = DEFAULT_ADD_SERVER_UID_TAG;


        /// <summary>
        /// Private member for AddStoreUidTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddStoreUidTag) })]
        private bool _addStoreUidTag = DEFAULT_ADD_STORE_UID_TAG;

        /// <summary>
        /// Private member for AddTimeSeriesUidTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddTimeSeriesUidTag) })]
        private bool _addTimeSeriesUidTag = DEFAULT_ADD_TIME_SERIES_UID_TAG;

        /// <summary>
        /// Private member for AddTimeSeriesPathTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddTimeSeriesPathTag) })]
        private bool _addTimeSeriesPathTag = DEFAULT_ADD_TIME_SERIES_PATH_TAG;

        /// <summary>
        /// Private member for AddTimeSeriesCommentTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddTimeSeriesCommentTag) })]
        private bool _addTimeSeriesCommentTag = DEFAULT_ADD_TIME_SERIES_COMMENT_TAG;

        /// <summary>
        /// Private member for AutoDatabaseCreation property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AutoDatabaseCreation) })]
        private bool _autoDatabaseCreation = DEFAULT_AUTO_DATABASE_CREATION;

        /// <summary>
        /// Private member for AddHostnameTag property
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { nameof(MonTagsetStoreProvider<TRuntime, TPrototype>.AddHostnameTag) })]
        private bool _addHostnameTag = DEFAULT_ADD_HOSTNAME;
        #endregion  // Private Members

        //=================================================================================================================================
        #region Constructors

        protected MonTagsetStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        { }

        /// <summary>
        /// Second constructor, taking an id and stamp instead of a context; it sets no options
        /// itself, so every flag keeps its field initializer default from the constants above
        /// unless a later assignment changes it.
        /// </summary>
        protected MonTagsetStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        { }

        #endregion  // Constructors
        //=================================================================================================================================
        #region Public Properties




        /// <summary>
        /// Gets or sets a value indicating whether [add server UID tag].
        /// </summary>
        /// <value><c>true</c> if [add server UID tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_SERVER_UID_TAG_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddServerUidTag
        {
            // The backing field is tied to this property by name through
            // MonAspectSettings.RelatedProperties using nameof, so renaming the property keeps the
            // link; renaming it without nameof would leave the aspect pointing at a name that no
            // longer exists.
            get { return _addServerUidTag; }
            // Plain assignment with no check or conversion: any bool is accepted, and setting the
            // same value again stores it unchanged. Editing needs MonStorePermissions.UpdateStore as
            // declared on the property.
            set { _addServerUidTag = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [add store UID tag].
        /// </summary>
        /// <value><c>true</c> if [add store UID tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_STORE_UID_TAG_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddStoreUidTag
        {
            // Default false, from DEFAULT_ADD_STORE_UID_TAG, so the store UID tag is off until
            // someone turns it on.
            get { return _addStoreUidTag; }
            // Same rule as the other flags: no validation here, and the field's MonAspectSettings
            // entry names this property, so both must be renamed together only through nameof.
            set { _addStoreUidTag = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add time series UID tag].
        /// </summary>
        /// <value><c>true</c> if [add time series UID tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_UID_TAG_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddTimeSeriesUidTag
        {
            // Default false, from DEFAULT_ADD_TIME_SERIES_UID_TAG.
            get { return _addTimeSeriesUidTag; }
            // Any bool is stored as given; the DisplayName text shown in the UI comes from
            // ADD_TIME_SERIES_UID_TAG_DISPLAY_NAME, so the label changes only there.
            set { _addTimeSeriesUidTag = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add time series path tag].
        /// </summary>
        /// <value><c>true</c> if [add time series path tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_PATH_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddTimeSeriesPathTag
        {
            // Default false, from DEFAULT_ADD_TIME_SERIES_PATH_TAG; its display name constant is
            // ADD_TIME_SERIES_PATH_DISPLAY_NAME, which has no _TAG in its name unlike the others.
            get { return _addTimeSeriesPathTag; }
            // Stored as given with no check.
            set { _addTimeSeriesPathTag = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add time series comment tag].
        /// </summary>
        /// <value><c>true</c> if [add time series comment tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_COMMENT_TAG_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddTimeSeriesCommentTag
        {
            // Default false, from DEFAULT_ADD_TIME_SERIES_COMMENT_TAG.
            get { return _addTimeSeriesCommentTag; }
            // Stored as given with no check.
            set { _addTimeSeriesCommentTag = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [auto database creation].
        /// </summary>
        /// <value><c>true</c> if [auto database creation]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTO_DATABASE_CREATION_DISPLAY_NAME), Category("Advanced"), MonSubCategory("DDL")]
        public bool AutoDatabaseCreation
        {
            // Unlike the tag flags, this one defaults to true through
            // DEFAULT_AUTO_DATABASE_CREATION, so a provider that never touches it still has
            // database creation on; changing the constant changes behaviour for every provider
            // that keeps the default.
            get { return _autoDatabaseCreation; }
            // Shown under the "DDL" subcategory rather than "Metadata", so it is grouped apart
            // from the tag flags in the Advanced category.
            set { _autoDatabaseCreation = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [add hostname tag].
        /// </summary>
        /// <value><c>true</c> if [add hostname tag]; otherwise, <c>false</c>.</value>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_HOSTNAME_DISPLAY_NAME), Category("Advanced"), MonSubCategory("Metadata")]
        public bool AddHostnameTag
        {
            // Default false, from DEFAULT_ADD_HOSTNAME; the constant's name drops the _TAG suffix
            // that the property and field carry, so search by both when changing the default.
            get { return _addHostnameTag; }
            // Stored as given with no check; grouped with the other tag flags under "Metadata".
            set { _addHostnameTag = value; }
        }


        #endregion  // Public Properties
    }
}
