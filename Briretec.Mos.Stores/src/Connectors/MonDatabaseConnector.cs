/*
 * Defines an abstract base for devices that connect to a database server, holding host, port,
 * database name and a query template as settings edited through permission-checked, validated
 * properties. Concrete subclasses supply the default port, database and query template, which the
 * context constructor copies in and the JSON constructor skips. ItemsPerRequest stays stored in
 * the base device and only gains a limit here, and the write mode defaults to off.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.Connectors
{
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "DatabaseConnectorProperties", null)]
    [System.Obsolete( "Don't use. Legacy. Used for backward compatibility." )]
    public abstract class MonDatabaseConnector<TPrototype, TAddress> : 
        MonSecurityDevice<TPrototype, TAddress>,
        IMonDatabaseConnector
            where TPrototype : IMonDataBaseConnectorPrototype
            where TAddress : IMonDatabaseConnectorAddress
    {
        /// <summary>
        /// Upper bound checked by the ItemsPerRequest validation attribute.
        /// </summary>
        public const int MAX_ITEM_PER_REQUEST = 2000;
        /// <summary>
        /// Shared by the QueryTemplate display name and its validation field name, so the
        /// validation refers to the same label the user sees.
        /// </summary>
        public const string QUERY_TEMPLATE_DISPLAY_NAME = "Query Template";

        /// <summary>
        /// A null value leaves the query template at its empty-string initializer.
        /// </summary>
        protected abstract string DefaultQueryTemplate { get; }

        protected abstract int DefaultPort { get; }

        /// <summary>
        /// A null value leaves Database null, which the blank validation on Database would then
        /// reject.
        /// </summary>
        protected abstract string DefaultDatabase { get; }

        [MonAspectSettings(RelatedProperties = new[] { "Host" })]
        private string _host = "127.0.0.1";
        [MonAspectSettings(RelatedProperties = new[] { "Port" })]
        private int _port;
        [MonAspectSettings(RelatedProperties = new[] { "Database" })]
        private string _database;
        [MonAspectSettings(RelatedProperties = new[] { "QueryTemplate" })]
        private string _queryTemplate = string.Empty;
        
        protected MonDatabaseConnector(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            // Defaults are applied only when the subclass returns non-null, so each field keeps
            // its initializer otherwise; Port has no such check and always takes DefaultPort.
            if (this.DefaultQueryTemplate != null)
            {
                this.QueryTemplate = this.DefaultQueryTemplate;
            }
            if (this.DefaultDatabase != null)
            {
                this.Database = this.DefaultDatabase;
            }
            this.Port = this.DefaultPort;
        }

        /// <summary>
        /// Applies none of the Default values, so until something else assigns them the fields hold
        /// their initializers: loopback host, port 0, null database and an empty query template.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        protected MonDatabaseConnector(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) :
            base(id, stamp, subDevices)
        {
        }

        public override Type[] SubDeviceTypes
        {
            // This connector declares no sub-device types.
            get { return Type.EmptyTypes; }
        }

        protected override MonWriteMode DefaultWriteMode
        {
            get { return MonWriteMode.Off; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Host")]
        [MonHostValidation(FieldName = "Host")]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Port")]
        [MonIntGreaterThanValidation(FieldName = "Port", Second = 0)]
        [MonIntLessThanValidation(FieldName = "Port", Second = 65535)]
        [Category("General")]
        [MonSubCategory("Main")]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Database")]
        [MonBlankValidation(FieldName = "Database")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Database")]
        [MonIllegalCharactersValidation(FieldName = "Database", IllegalCharacters = "%!@#$%^&*?/><,:;'\\|}]{[~`+=.")]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Database
        {
            get { return _database; }
            set { _database = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Items per Read")]
        [MonIntLessThanValidation(FieldName = "Items per Read", Second = MAX_ITEM_PER_REQUEST)]
        [Category("General")]
        [MonSubCategory("Main")]
        public override int ItemsPerRequest
        {
            get { return base.ItemsPerRequest; }
            set { base.ItemsPerRequest = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(QUERY_TEMPLATE_DISPLAY_NAME)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonBlankValidation(FieldName = QUERY_TEMPLATE_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string QueryTemplate
        {
            get { return _queryTemplate; }
            set { _queryTemplate = value; }
        }
    }
}
