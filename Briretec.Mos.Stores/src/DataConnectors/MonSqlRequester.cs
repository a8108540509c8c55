/*
 * Defines an abstract base for SQL requesters whose owner is a database channel, holding where
 * data lives (schema, table) and how it is queried and written (limit, sort order, write method).
 * Each setting is a public property with display, category, caller-access and update-permission
 * attributes, backed by a private field whose aspect settings name that property. The context
 * constructor seeds Schema from a default each subclass must supply. Read and write batching
 * defaults are overridden here.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;
using System.Collections.Concurrent;
using System.ComponentModel;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), "SqlRequestProperties")]
    public abstract class MonSqlRequester<TRuntime, TOwner, TPrototype, TAddress>
        : MonAbstractRequester<TOwner, TRuntime, TPrototype, TAddress>, IMonSqlRequester
        where TRuntime : IMonRuntimeDeviceBase
        where TOwner : IMonDatabaseChannel
        where TPrototype : IMonSqlRequesterPrototype
        where TAddress : IMonConnectorAddress
    {
        #region Constants

        private const string SCHEMA_DISPLAY_NAME = "Schema";
        private const string TABLE_NAME_DISPLAY_NAME = "Table Name";
        /// <summary>
        /// Each display-name constant is used both as the property label and as the field name
        /// passed to its validation attribute, so validation reports use the same label the user
        /// sees.
        /// </summary>
        private const string LIMIT_DISPLAY_NAME = "Limit (per column set)";

        #endregion

        #region Fields


        [MonAspectSettings(RelatedProperties = new[] { nameof(Schema) })]
        private string _schema;

        [MonAspectSettings(RelatedProperties = new[] { nameof(TableName) })]
        private string _tableName = "tssamples_data";

        /// <summary>
        /// Starts at 10; the validation attribute on Limit compares assigned values against 1.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Limit) })]
        private int _limit = 10;

        [MonAspectSettings(RelatedProperties = new[] { nameof(SortOrder) })]
        private MonSortOrder _sortOrder = MonSortOrder.Ascending;

        /// <summary>
        /// No initializer, so the write method starts at the enum's zero value.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(WriteMethod) })]
        private MonSqlWriteMethod _writeMethod;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the abstract DefaultSchemaName, so every concrete subclass decides the initial
        /// schema for instances built from a context.
        /// </summary>
        protected MonSqlRequester(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            Schema = DefaultSchemaName;
        }

        /// <summary>
        /// Unlike the context constructor, this one does not assign Schema.
        /// </summary>
        protected MonSqlRequester(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Reads and writes are batched at 500 items each by default, and writes default to burst
        /// mode.
        /// </summary>
        protected override int DefaultItemsPerRead => 500;

        protected override int DefaultItemsPerWrite => 500;

        protected override MonWriteMode DefaultWriteMode => MonWriteMode.Burst;

        #endregion

        #region Properties

        protected abstract string DefaultSchemaName { get; }

        /// <summary>
        /// Schema is checked by a schema-specific validator rather than the blank check used for
        /// TableName.
        /// </summary>
        [DisplayName(SCHEMA_DISPLAY_NAME)][Category("General")][MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)][MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonSchemaValidation(SCHEMA_DISPLAY_NAME)]
        public string Schema { get => _schema; set => _schema = value; }

        [DisplayName(TABLE_NAME_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonBlankValidation(TABLE_NAME_DISPLAY_NAME)]
        public string TableName { get => _tableName; set => _tableName = value; }

        [DisplayName(LIMIT_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonIntGreaterThanValidation(Second = 1, FieldName = LIMIT_DISPLAY_NAME)]
        public int Limit { get => _limit; set => _limit = value; }

        /// <summary>
        /// SortOrder and WriteMethod carry no validation attribute, so any enum value can be
        /// assigned.
        /// </summary>
        [DisplayName("Sort Order")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonSortOrder SortOrder { get=> _sortOrder; set=>_sortOrder = value; }

        [DisplayName("Write Method")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonSqlWriteMethod WriteMethod { get=> _writeMethod; set=>_writeMethod = value; }

        #endregion
    }
}
