/*
 * An abstract, generic base for time-series database store providers that adds six on/off settings
 * to the database store provider it derives from: five say whether a server, store, time-series
 * UID, path or comment tag is added, and one is for automatic database creation. Each setting is a
 * private field paired with a public property that only reads or writes it, with no validation or
 * side effects. Each field names its property in a settings attribute, while the property carries
 * the permission and display-name attributes.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Transactions;
using System.ComponentModel;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Permissions;
using PostSharp.Aspects;
using Briretec.Mos.Core.Aspects;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The class-level license and store-creation permission attributes apply to every concrete
    /// provider derived from this class, since the class is abstract.
    /// </summary>
    [MonLicenseAspect(MonStoreLicenseFlag.Free,typeof(MonStoreLicenseMessageProvider))]
    [MonPermissionAspect(MonStorePermissions.CreateStore)]
    public abstract class MonTimeSeriesDbStoreProvider <TRuntime,TPrototype> : MonDatabaseStoreProvider<TRuntime,TPrototype>,
                                                                               IMonTimeSeriesDbStoreProvider
                                                                               where TRuntime: IMonRuntimeStoreProvider
                                                                               where TPrototype: IMonTimeSeriesDbStoreProviderPrototype
    {
        /// <summary>
        /// The DEFAULT_* constants are not assigned to the fields anywhere in this class, so each
        /// field starts at the C# default of false until something sets it.
        /// </summary>
        public const bool DEFAULT_ADD_SERVER_UID_TAG = false;

        /// <summary>
        /// nameof keeps the property name in this attribute in step with the property, so a rename
        /// of the property cannot leave a stale string here.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AddServerUidTag) })]
        private bool _addServerUidTag;

        public const bool DEFAULT_ADD_STORE_UID_TAG = false;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AddStoreUidTag) })]
        private bool _addStoreUidTag;

        public const bool DEFAULT_ADD_TIME_SERIES_UID_TAG = false;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AddTimeSeriesUidTag) })]
        private bool _addTimeSeriesUidTag;

        public const bool DEFAULT_ADD_TIME_SERIES_PATH_TAG = false;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AddTimeSeriesPathTag) })]
        private bool _addTimeSeriesPathTag;

        public const bool DEFAULT_ADD_TIME_SERIES_COMMENT_TAG = false;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AddTimeSeriesCommentTag) })]
        private bool _addTimeSeriesCommentTag;

        /// <summary>
        /// This is the only DEFAULT_* constant that is true, while _autoDatabaseCreation itself
        /// still starts at false as a bool field.
        /// </summary>
        public const bool DEFAULT_AUTO_DATABASE_CREATION = true;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(MonTimeSeriesDbStoreProvider<TRuntime,TPrototype>.AutoDatabaseCreation) })]
        private bool _autoDatabaseCreation;

        /// <summary>
        /// These names are const because attribute arguments must be compile-time constants, which
        /// lets the DisplayName attributes below refer to them.
        /// </summary>
        public const string ADD_SERVER_UID_TAG_DISPLAY_NAME                 = "Add server UID tag";
        public const string ADD_STORE_UID_TAG_DISPLAY_NAME                  = "Add store UID tag";
        public const string ADD_TIME_SERIES_UID_TAG_DISPLAY_NAME            = "Add time series UID tag";
        public const string ADD_TIME_SERIES_PATH_DISPLAY_NAME               = "Add time series path tag";
        public const string ADD_TIME_SERIES_COMMENT_TAG_DISPLAY_NAME        = "Add time series comment tag";
        public const string AUTO_DATABASE_CREATION_DISPLAY_NAME             = "Auto database creation";

        /// <summary>
        /// Adds no setup of its own; it passes the context, id and options straight to the base
        /// constructor.
        /// </summary>
        protected MonTimeSeriesDbStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Also only forwards, here the id and object stamp, to the matching base constructor.
        /// </summary>
        protected MonTimeSeriesDbStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }



        /// <summary>
        /// Each property here carries the same three attributes: caller access allowed, the
        /// UpdateStore permission, and a display name taken from the constants above.
        /// </summary>
        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_SERVER_UID_TAG_DISPLAY_NAME)]
        public bool AddServerUidTag { get => _addServerUidTag;  set => _addServerUidTag = value; }

        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_STORE_UID_TAG_DISPLAY_NAME)]
        public bool AddStoreUidTag    { get => _addStoreUidTag;    set => _addStoreUidTag  = value; }

        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_UID_TAG_DISPLAY_NAME)]
        public bool AddTimeSeriesUidTag   { get => _addTimeSeriesUidTag;   set => _addTimeSeriesUidTag  = value; }

        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_PATH_DISPLAY_NAME)]
        public bool AddTimeSeriesPathTag   { get => _addTimeSeriesPathTag;  set => _addTimeSeriesPathTag = value;   }

        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(ADD_TIME_SERIES_COMMENT_TAG_DISPLAY_NAME)]
        public bool AddTimeSeriesCommentTag   { get => _addTimeSeriesCommentTag;  set => _addTimeSeriesCommentTag = value; }

        /// <summary>
        /// Like the five tag properties, this one only reads and writes its field.
        /// </summary>
        [MonCallerAccess(IsAllowed=true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(AUTO_DATABASE_CREATION_DISPLAY_NAME)]
        public bool AutoDatabaseCreation   { get => _autoDatabaseCreation;  set => _autoDatabaseCreation = value; }
    }
}
