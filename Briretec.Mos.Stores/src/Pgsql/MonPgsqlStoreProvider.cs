using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.Common.Validation;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
using Briretec.Mos.Stores.StandardSql;
using System;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// MOS Store provider for PostgreSQL Server.
    /// </summary>
    [DisplayName("PostgreSQL Server")]
    [MonObjectMetadataAttribute(typeof(MonDataStoreMetadata), "PgsqlStoreProviderProperties", "PgsqlStoreProviderPropertiesOrder")]
    public sealed class MonPgsqlStoreProvider : MonStandardSqlStoreProvider<IMonRuntimePgsqlStoreProvider, MonPgsqlStoreProviderPrototype>, IMonPgsqlStoreProvider
    {
        /// <summary>
        /// 15 * 1024 = 15,360, inside the validated range of 500 to 100,000.
        /// </summary>
        public const int DEFAULT_WRITE_BUFFER_SIZE = 15 * 1024;

        /// <summary>
        /// The aspect settings tie this field to the WriteBufferSize property, so a change made
        /// through the property is tracked against the field and renaming one without the other
        /// breaks that link.
        /// </summary>
        [MonAspectSettingsAttribute(RelatedProperties = new string[] { "WriteBufferSize" })]
        private int _writeBufferSize = DEFAULT_WRITE_BUFFER_SIZE;

        public const string DEFAULT_SCHEMA = "public";
        public const int DEFAULT_SAMPLES_PER_REQUEST = 100;
        public const int DEFAULT_SERIES_PER_REQUEST = 100;
        public const int DEFAULT_PORT = 5432;
        public const string DEFAULT_USERNAME = "postgres";

        /// <summary>
        /// Shared upper limit for both samples and series per request: 10 * 1000 = 10,000.
        /// </summary>
        public const int MAX_SAMPLES = 10 * 1000;

        public const string WRITE_BUFFER_SIZE_DISPLAY_NAME = "Write buffer size";
        public const int MIN_WRITE_BUFFER_SIZE = 500;
        public const int MAX_WRITE_BUFFER_SIZE = 100 * 1000;

        /// <summary>
        /// Return the known prototype for this object.
        /// </summary>
        public override MonPgsqlStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype around this provider with the given settings.
            return new MonPgsqlStoreProviderPrototype(this, settings);
        }

        /// <summary>
        ///     Parse a string representing a store address.
        /// </summary>
        /// <param name="timeSeries">
        ///     The time series this address will be bound to.
        /// </param>
        /// <param name="str">
        ///     The string representation of the address.
        /// </param>
        /// <param name="settings">
        ///     Settings defining the default object.
        /// </param>
        /// <returns>
        ///     The parsed address.
        /// </returns>
        public override IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings)
        {
            var parser = new MonPgsqlStoreAddressParser();
            // The parse either yields a prototype bound to the given time series or throws; it
            // never returns a partial address, so callers need not check for null.
            return parser.ThrowOrParse(timeSeries, str, settings);
        }

        /// <summary>
        ///     Return true when a set of address types is supported by this store.
        /// </summary>
        /// <param name="addressTypes">
        ///     Array of address types.
        /// </param>
        /// <returns>
        ///     True if this store supports the specified address types.
        /// </returns>
        public override bool IsSupportedAddressTypes(Type[] addressTypes)
        {
            // An empty array passes, since All returns true when there is nothing to test; every
            // listed type must implement IMonPgsqlStoreAddress, so one foreign type rejects the
            // whole set.
            return addressTypes.All(x => typeof(IMonPgsqlStoreAddress).IsAssignableFrom(x));
        }

        /// <summary>
        ///     Return the default address to use for a (new) instance.
        /// </summary>
        /// <param name="timeSeries">
        ///     The timeseries we want to create an address for.
        /// </param>
        /// <param name="settings">
        ///     The settings defining the default address.
        /// </param>
        /// <returns>
        ///     The default (new) address for this store.
        /// </returns>
        public override IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings)
        {
            // New addresses default to a path address, whatever time series is passed in.
            return new MonPgsqlStorePathAddressPrototype(settings);
        }

        /// <summary>
        ///     Gets the number of samples to retrieve in one call to the database.
        /// </summary>
        protected sealed override int DefaultSamplesPerRequest
        {
            get { return DEFAULT_SAMPLES_PER_REQUEST; }
        }

        protected sealed override int DefaultSeriesPerRequest
        {
            get { return DEFAULT_SERIES_PER_REQUEST; }
        }

        protected override int DefaultPort
        {
            get
            {
                return DEFAULT_PORT;
            }
        }

        protected override string DefaultUsername
        {
            get
            {
                return DEFAULT_USERNAME;
            }
        }

        protected override string DefaultSchema
        {
            get
            {
                return DEFAULT_SCHEMA;
            }
        }

        [MonCallerAccessAttribute(IsAllowed=true)]
        [MonPermissionAttribute(MonStorePermissions.UpdateStore)]
        [DisplayName("Series per Request")]
        [MonIntGreaterThanValidationAttribute(FieldName = "Series per Request", Second = 1)]
        [MonStandardSqlMaxSamplesValidation(MAX_SAMPLES, FieldName = "SeriesPerRequest")]
        public sealed override int SeriesPerRequest
        {
            get
            {
                return base.SeriesPerRequest;
            }
            set
            {
                base.SeriesPerRequest = value;
            }
        }

        [MonCallerAccessAttribute(IsAllowed=true)]
        [MonPermissionAttribute(MonStorePermissions.UpdateStore)]
        [DisplayName("Samples per Request")]
        [MonIntGreaterThanValidationAttribute(FieldName = "Samples per Request", Second = 1)]
        [MonStandardSqlMaxSamplesValidation(MAX_SAMPLES, FieldName="SamplesPerRequest")]
        public sealed override int SamplesPerRequest
        {
            get
            {
                return base.SamplesPerRequest;
            }
            set
            {
                base.SamplesPerRequest = value;
            }
        }

        public override bool SupportedHistoryRead
        {
            get
            {
                // This store always reports support for reading history.
                return true;
            }
        }

        protected override IMonRuntimePgsqlStoreProvider GetRuntimeInstanceImpl()
        {
            // The factory is keyed on both the runtime interface and this configuration type, and
            // receives this object as its source.
            return MonRuntimeFactory.CreateInstance<IMonRuntimePgsqlStoreProvider, MonPgsqlStoreProvider>(this);
        }

        [MonCallerAccessAttribute(IsAllowed = true)]
        [MonPermissionAttribute(MonStorePermissions.UpdateStore)]
        [DisplayName(WRITE_BUFFER_SIZE_DISPLAY_NAME)]
        [MonIntGreaterThanValidationAttribute(FieldName = WRITE_BUFFER_SIZE_DISPLAY_NAME, Second = MIN_WRITE_BUFFER_SIZE)]
        [MonIntLessThanValidationAttribute(FieldName = WRITE_BUFFER_SIZE_DISPLAY_NAME, Second = MAX_WRITE_BUFFER_SIZE)]
        public int WriteBufferSize
        {
            get
            {
                return _writeBufferSize;
            }
            set
            {
                // The setter stores the value as given; range checks come from the validation
                // attributes above, not from this line.
                _writeBufferSize = value;
            }
        }

        // --------------------------------------------------------------------
        // These are the permutations of the constructor overloading
        // --------------------------------------------------------------------

        /// <summary>
        /// Constructs the Briretec object (with direct context)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="id"></param>
        /// <param name="options"></param>
        protected MonPgsqlStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        /// <summary>
        /// Constructs the Briretec object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stamp"></param>
        protected MonPgsqlStoreProvider(MonTextId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
    }
}
