/*
 * Configures a Microsoft SQL Server data store on top of the shared standard SQL provider base.
 * Server-specific defaults reach the base through overridden properties: data source "(local)",
 * schema "dbo", port 1433, user "sa" and 100 samples or series per request. Text addresses are
 * parsed by MonMsSqlStoreAddressParser. An address type set is accepted only when every type
 * implements IMonMsSqlStoreAddress. GetKnownPrototype snapshots the settings, including
 * DataSource, into a MonMsSqlStoreProviderPrototype, and GetImpl-style runtime creation goes
 * through MonRuntimeFactory. The SslVerificationMode override attaches a validator that rejects
 * two SSL modes.
 */
namespace Briretec.Mos.Stores.MsSql
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.Metadata;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Core.Aspects;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Security;
    using Briretec.Mos.Core.Stores;
    using Briretec.Mos.Core.StoreAddresses;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Core.Runtime;
    using Briretec.Mos.Core.TimeSeries;
    using Briretec.Mos.Stores.Common;
    using Briretec.Mos.Stores.Metadata;
    using Briretec.Mos.Stores.MsSql.TsAddresses;
    using Briretec.Mos.Stores.MsSql.Runtime;
    using Briretec.Mos.Stores.MsSql.Validation;
    using Briretec.Mos.Stores.StandardSql;

    [DisplayName("MS SQL Server")]
    [MonObjectMetadata(typeof(MonDataStoreMetadata),
        "MsSqlStoreProviderProperties",
        "MsSqlStoreProviderPropertiesOrder"
    )]
    public sealed class MonMsSqlStoreProvider
        : MonStandardSqlStoreProvider<IMonRuntimeMsSqlStoreProvider, MonMsSqlStoreProviderPrototype>,
        IMonMsSqlStoreProvider
    {
        #region Constants
        /// <summary>
        /// Initial value of _dataSource, so a provider whose DataSource is never assigned points at
        /// "(local)".
        /// </summary>
        public const string DEFAULT_DATA_SOURCE = "(local)";
        public const string DEFAULT_SCHEMA = "dbo";
        public const int DEFAULT_SAMPLES_PER_REQUEST = 100;
        public const int DEFAULT_SERIES_PER_REQUEST = 100;
        public const string DEFAULT_USERNAME = "sa";
        public const int DEFAULT_PORT = 1433;
        public const string DATA_SOURCE_DISPLAY_NAME = "Data Source";

        #endregion // Constants

        #region Ctors
        /// <summary>
        /// Both constructors only forward to the base. _dataSource is set by its field initializer,
        /// which runs before the base constructor call, so it already holds "(local)" here.
        /// </summary>
        protected MonMsSqlStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options) 
            : base(context, id, options)
        {
        }

        protected MonMsSqlStoreProvider(MonTextId id, MonObjectStamp stamp) 
            : base(id, stamp)
        {
        }

        #endregion // Ctors

        #region IMonMsSqlStoreProvider Members

        #region Virtual Overrides

        public override MonMsSqlStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // The prototype constructor copies DataSource after the base part of the snapshot is
            // built.
            return new MonMsSqlStoreProviderPrototype(this, settings);
        }

        public override IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings)
        {
            // A fresh parser is made on each call, so no parser state carries over between calls.
            var parser = new MonMsSqlStoreAddressParser();
            return parser.ThrowOrParse(timeSeries, str, settings);
        }

        public override bool IsSupportedAddressTypes(Type[] addressTypes)
        {
            // Enumerable.All returns true for an empty array and throws on a null one. Example: [a
            // type implementing IMonMsSqlStoreAddress] gives true; adding one type that does not
            // implement it gives false.
            return addressTypes.All(x=> typeof(IMonMsSqlStoreAddress).IsAssignableFrom(x));
        }

        public override IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings)
        {
            // Both arguments are ignored. The result is always a path address prototype built with
            // MonPrototypeSettings.Deep.
            return new MonMsSqlStorePathAddressPrototype(MonPrototypeSettings.Deep);
        }

        protected sealed override int DefaultSamplesPerRequest
        {
            get { return DEFAULT_SAMPLES_PER_REQUEST; }
        }

        protected sealed override int DefaultSeriesPerRequest
        {
            get { return DEFAULT_SERIES_PER_REQUEST; }
        }

        protected override string DefaultUsername
        {
            get { return DEFAULT_USERNAME; }
        }

        protected override int DefaultPort
        { 
            get { return DEFAULT_PORT; }
        }

        protected override string DefaultSchema
        {
            get { return DEFAULT_SCHEMA; }
        }

        /// <summary>
        /// The getter and setter only delegate to the base; the override carries the permission,
        /// display and validation attributes. The validation attribute builds a
        /// MonMsSqlSslVerificationModeValidator, so CustomCa and CertificateThumbprint are refused.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName("SSL Verification Mode")]
        [MonMsSqlDataPerRequestValidation(FieldName = "SSL Verification Mode")]
        public override MonSslVerificationMode SslVerificationMode { get => base.SslVerificationMode; set => base.SslVerificationMode = value; }

        public override bool SupportedHistoryRead
        {
            get { return true; }
        }
        #endregion // Virtual Overrides

        #region Properties

        /// <summary>
        /// Plain read and write with no validation in the setter, so null or empty values are
        /// stored as given.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(DATA_SOURCE_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// RelatedProperties names the property by string; keep it in step if DataSource is
        /// renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "DataSource" })]
        private string _dataSource = DEFAULT_DATA_SOURCE;

        #endregion  //Properties

        #endregion // IMonMsSqlStoreProvider Members

        #region Overrides

        protected override IMonRuntimeMsSqlStoreProvider GetRuntimeInstanceImpl()
        {
            // Builds the runtime counterpart from this configuration object through the factory,
            // keyed by the runtime interface and this provider type.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeMsSqlStoreProvider, MonMsSqlStoreProvider>(this);
        }

        #endregion //Overrides
    }
}
