/*
 * Abstract base for database-backed store providers: it keeps host, port, database name and a
 * hash-address flag as validated, permission-guarded settings, and can export a CSV map of the
 * time series bound to the store. Derived classes supply a default port, which the context
 * constructor copies into Port. CreateSeriesMap walks the provider's own reference collection,
 * turns each entry's owning time series into one row, and writes all rows to an in-memory string.
 * Notifications about changed child items are rejected with an exception.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;

namespace Briretec.Mos.Stores.Common
{
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "DatabaseStoreProviderGeneric2Properties")]
    public abstract class MonDatabaseStoreProvider<TRuntime, TPrototype> : MonSslStoreProvider<TRuntime, TPrototype>, IMonDatabaseStoreProvider
        where TRuntime : IMonRuntimeObject
        where TPrototype : IMonDatabaseStoreProviderPrototype
    {
        public const string DEFAULT_HOST = "127.0.0.1";
        public const string DEFAULT_DATABASE = "timeseries";
        public const bool DEFAULT_USE_SERVER_UID_IN_HASH_ADDRESSES = true;

        public const string HOST_PROPERTY_DISPLAY_NAME = "Host";
        public const string PORT_DISPLAY_NAME = "Port";
        public const string DATABASE_DISPLAY_NAME = "Database";
        /// <summary>
        /// The validation attribute on Database rejects a name containing any one of these
        /// characters, including the dot.
        /// </summary>
        public const string DATABASE_ILLEGAL_CHARACTERS = "%!@#$%^&*?/><,:;'\\|}]{[~`+=.";
        public const string USE_SERVER_UID_IN_HASH_ADDRESSES_DISPLAY_NAME = "Use Server UID in 'Hash' Addresses";

        /// <summary>
        /// Read once by the context constructor to seed Port, so it should return a value that
        /// passes the bounds declared on Port.
        /// </summary>
        protected abstract int DefaultPort { get; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(Host) })]
        private string _host = DEFAULT_HOST;
        [MonAspectSettings(RelatedProperties = new[] { nameof(Port) })]
        private int _port;
        [MonAspectSettings(RelatedProperties = new[] { nameof(Database) })]
        private string _database = DEFAULT_DATABASE;
        [MonAspectSettings(RelatedProperties = new[] { nameof(UseServerUidInHashAddresses) })]
        private bool _useServerUidInHashAddresses = DEFAULT_USE_SERVER_UID_IN_HASH_ADDRESSES;

        /// <summary>
        /// Constructor for new instances. Reading the abstract DefaultPort here runs before the
        /// derived constructor body, so an override must not depend on fields that body sets.
        /// </summary>
        protected MonDatabaseStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
            Port = DefaultPort;
        }

        /// <summary>
        /// This constructor does not assign Port, so _port keeps its default of 0 until something
        /// sets it.
        /// </summary>
        protected MonDatabaseStoreProvider(MonTextId id, MonObjectStamp stamp) : base(id, stamp) { }

        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Create series map")]
        public string CreateSeriesMap()
        {
            // Reaches the provider's collection of property references through the
            // hierarchical-node interface; when it is null the method returns an empty string
            // rather than a header-only CSV.
            var obj = ((IMonHierarchicalNodeInternal<MonReferenceId, IMonPropertyReferenceInfo>)this).Collection;
            if (obj != null)
            {
                var maps = new List<MonCsvTimeSeriesMap>();
                foreach (var info in obj)
                {
                    // Each reference's owner is cast straight to MonTimeSeries, so an owner of any
                    // other type throws InvalidCastException and no CSV is returned.
                    var timeSeries = (MonTimeSeries)info.PropertyOwner;

                    // One row per reference: the stamp as UID, a dot-separated readable path, the
                    // unique object key as hash, and the comment.
                    maps.Add(new MonCsvTimeSeriesMap
                    {
                        Uid = timeSeries.Stamp.ToString(),
                        Path = MonPathUtils.GetTimeSeriesObviousPath(timeSeries, "."),
                        Hash = MonMosUtils.GetUniqueObjectKey(timeSeries),
                        Comment = timeSeries.Comment
                    });
                }

                var sb = new StringBuilder();
                // Invariant culture with every field quoted, so a comment such as a,b stays a
                // single field and is written as "a,b".
                var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = ",",
                    ShouldQuote = (a) => true
                };

                // Disposing the CsvWriter also closes the StringWriter, since leaveOpen is false;
                // the StringBuilder keeps its text after both are disposed.
                using (TextWriter textWriter = new StringWriter(sb))
                using (var csv = new CsvWriter(textWriter, config, false))
                    csv.WriteRecords(maps);

                return sb.ToString();
            }

            return string.Empty;
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Any change notification for child items ends in NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Shape of one CSV row; the Name attributes supply the header text that WriteRecords emits
        /// before the rows.
        /// </summary>
        internal class MonCsvTimeSeriesMap
        {
            [Name("Time Series Path")]
            public string Path { get; set; }

            [Name("Time Series UID")]
            public string Uid { get; set; }

            [Name("Hash (UUID)")]
            public string Hash { get; set; }

            [Name("Comment")]
            public string Comment { get; set; }
        }

        #region Host

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(HOST_PROPERTY_DISPLAY_NAME)]
        [MonHostValidation(FieldName = HOST_PROPERTY_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Host
        {
            get => _host;
            set => _host = value;
        }

        #endregion

        #region Port

        /// <summary>
        /// The validation attributes bound Port between 0 and ushort.MaxValue (65535).
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(PORT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = PORT_DISPLAY_NAME, Second = 0)]
        [MonIntLessThanValidation(FieldName = PORT_DISPLAY_NAME, Second = ushort.MaxValue)]
        [Category("General")]
        [MonSubCategory("Main")]
        public int Port
        {
            get => _port;
            set => _port = value;
        }

        #endregion

        #region Database

        /// <summary>
        /// Database must not be blank, must not begin or end with a space, and must avoid
        /// DATABASE_ILLEGAL_CHARACTERS.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(DATABASE_DISPLAY_NAME)]
        [MonBlankValidation(FieldName = DATABASE_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = DATABASE_DISPLAY_NAME)]
        [MonIllegalCharactersValidation(FieldName = DATABASE_DISPLAY_NAME, IllegalCharacters = DATABASE_ILLEGAL_CHARACTERS)]
        [Category("General")]
        [MonSubCategory("Main")]
        public string Database
        {
            get => _database;
            set => _database = value;
        }

        #endregion

        #region Use Server UID In Hash Addresses

        /// <summary>
        /// A stored setting that starts as true through DEFAULT_USE_SERVER_UID_IN_HASH_ADDRESSES.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(USE_SERVER_UID_IN_HASH_ADDRESSES_DISPLAY_NAME)]
        [Category("Advanced")]
        [MonSubCategory("Metadata")]
        public bool UseServerUidInHashAddresses
        {
            get => _useServerUidInHashAddresses;
            set => _useServerUidInHashAddresses = value;
        }

        #endregion
    }
}
