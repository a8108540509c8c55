using System;
using System.Collections.Generic;
using System.ComponentModel;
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

namespace Briretec.Mos.Core.Stores
{
    /// <summary>
    /// Base of every store provider: the buffering, pacing and backlog settings that the store
    /// runtime works by. Each store adds its connection settings and its store addresses.
    /// </summary>
    [MonObjectMetadata(typeof(MonObjectMetadata), "StoreProviderGeneric2Properties")]
    public abstract class MonStoreProvider<TRuntime, TPrototype> : MonTextIdObject<MonStoreManager, TRuntime, TPrototype>, IMonStoreProvider
        where TRuntime : IMonRuntimeObject
        where TPrototype : IMonStoreProviderPrototype
    {
        #region Defaults

        /// <summary>
        /// Samples one time series keeps in memory.
        /// </summary>
        public const int DEFAULT_MAX_BUFFER_SIZE = 10000;

        /// <summary>
        /// Milliseconds between two writes.
        /// </summary>
        public const int DEFAULT_WAIT_AFTER_WRITE = 1000;

        /// <summary>
        /// Milliseconds to wait after a failed write or preparation.
        /// </summary>
        public const int DEFAULT_WAIT_AFTER_ERROR = 10000;

        /// <summary>
        /// Milliseconds between two requests of one write.
        /// </summary>
        public const int DEFAULT_INTER_REQUEST_INTERVAL = 0;

        public const MonBacklogMode DEFAULT_BACKLOG_MODE = MonBacklogMode.None;

        /// <summary>
        /// Kilobytes after which a backlog file is closed.
        /// </summary>
        public const int DEFAULT_BACKLOG_FILE_SIZE = 1024;

        public const int DEFAULT_BACKLOG_FILES_COUNT = 10;

        /// <summary>
        /// Samples a backlog keeps in memory before it writes them.
        /// </summary>
        public const int DEFAULT_BACKLOG_BUFFER_SIZE = 1000;

        /// <summary>
        /// Seconds between two flushes of the backlog.
        /// </summary>
        public const int DEFAULT_BACKLOG_FLUSH_PERIOD = 10;

        public const string MAX_BUFFER_SIZE_DISPLAY_NAME = "Max Buffer Size";
        public const string WAIT_AFTER_WRITE_DISPLAY_NAME = "Wait after Write (ms)";
        public const string WAIT_AFTER_ERROR_DISPLAY_NAME = "Wait after Error (ms)";
        public const string SERIES_PER_REQUEST_DISPLAY_NAME = "Series per Request";
        public const string SAMPLES_PER_REQUEST_DISPLAY_NAME = "Samples per Request";
        public const string INTER_REQUEST_INTERVAL_DISPLAY_NAME = "Inter Request Interval (ms)";
        public const string BACKLOG_MODE_DISPLAY_NAME = "Backlog Mode";
        public const string BACKLOG_FILE_SIZE_DISPLAY_NAME = "Backlog File Size (KB)";
        public const string BACKLOG_FILES_COUNT_DISPLAY_NAME = "Backlog Files Count";
        public const string BACKLOG_BUFFER_SIZE_DISPLAY_NAME = "Backlog Buffer Size";
        public const string BACKLOG_FLUSH_PERIOD_DISPLAY_NAME = "Backlog Flush Period (s)";

        #endregion

        #region Fields

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxBufferSize) })]
        private int _maxBufferSize = DEFAULT_MAX_BUFFER_SIZE;

        [MonAspectSettings(RelatedProperties = new[] { nameof(WaitAfterWrite) })]
        private int _waitAfterWrite = DEFAULT_WAIT_AFTER_WRITE;

        [MonAspectSettings(RelatedProperties = new[] { nameof(WaitAfterError) })]
        private int _waitAfterError = DEFAULT_WAIT_AFTER_ERROR;

        [MonAspectSettings(RelatedProperties = new[] { nameof(SeriesPerRequest) })]
        private int _seriesPerRequest;

        [MonAspectSettings(RelatedProperties = new[] { nameof(SamplesPerRequest) })]
        private int _samplesPerRequest;

        [MonAspectSettings(RelatedProperties = new[] { nameof(InterRequestInterval) })]
        private int _interRequestInterval = DEFAULT_INTER_REQUEST_INTERVAL;

        [MonAspectSettings(RelatedProperties = new[] { nameof(BacklogMode) })]
        private MonBacklogMode _backlogMode = DEFAULT_BACKLOG_MODE;

        [MonAspectSettings(RelatedProperties = new[] { nameof(BacklogFileSize) })]
        private int _backlogFileSize = DEFAULT_BACKLOG_FILE_SIZE;

        [MonAspectSettings(RelatedProperties = new[] { nameof(BacklogFilesCount) })]
        private int _backlogFilesCount = DEFAULT_BACKLOG_FILES_COUNT;

        [MonAspectSettings(RelatedProperties = new[] { nameof(BacklogBufferSize) })]
        private int _backlogBufferSize = DEFAULT_BACKLOG_BUFFER_SIZE;

        [MonAspectSettings(RelatedProperties = new[] { nameof(BacklogFlushPeriod) })]
        private int _backlogFlushPeriod = DEFAULT_BACKLOG_FLUSH_PERIOD;

        #endregion

        #region Constructors

        /// <summary>
        /// A new provider starts with the request sizes its store prefers.
        /// </summary>
        protected MonStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _seriesPerRequest = DefaultSeriesPerRequest;
            _samplesPerRequest = DefaultSamplesPerRequest;
        }

        protected MonStoreProvider(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        #endregion

        #region Store specific

        protected abstract int DefaultSeriesPerRequest { get; }

        protected abstract int DefaultSamplesPerRequest { get; }

        public abstract IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings);

        public abstract bool IsSupportedAddressTypes(params Type[] addressTypes);

        public abstract IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings);

        [MonIgnoreMetadata]
        public abstract bool SupportedHistoryRead { get; }

        #endregion

        #region Settings

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(MAX_BUFFER_SIZE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = MAX_BUFFER_SIZE_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.GENERAL)]
        public int MaxBufferSize
        {
            get => _maxBufferSize;
            set => _maxBufferSize = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(WAIT_AFTER_WRITE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = WAIT_AFTER_WRITE_DISPLAY_NAME, Second = 0)]
        [Category(MonCategories.GENERAL)]
        public int WaitAfterWrite
        {
            get => _waitAfterWrite;
            set => _waitAfterWrite = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(WAIT_AFTER_ERROR_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = WAIT_AFTER_ERROR_DISPLAY_NAME, Second = 0)]
        [Category(MonCategories.GENERAL)]
        public int WaitAfterError
        {
            get => _waitAfterError;
            set => _waitAfterError = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SERIES_PER_REQUEST_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = SERIES_PER_REQUEST_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.GENERAL)]
        public virtual int SeriesPerRequest
        {
            get => _seriesPerRequest;
            set => _seriesPerRequest = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SAMPLES_PER_REQUEST_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = SAMPLES_PER_REQUEST_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.GENERAL)]
        public virtual int SamplesPerRequest
        {
            get => _samplesPerRequest;
            set => _samplesPerRequest = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(INTER_REQUEST_INTERVAL_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = INTER_REQUEST_INTERVAL_DISPLAY_NAME, Second = 0)]
        [Category(MonCategories.GENERAL)]
        public int InterRequestInterval
        {
            get => _interRequestInterval;
            set => _interRequestInterval = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(BACKLOG_MODE_DISPLAY_NAME)]
        [Category(MonCategories.BACKLOG)]
        public MonBacklogMode BacklogMode
        {
            get => _backlogMode;
            set => _backlogMode = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(BACKLOG_FILE_SIZE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = BACKLOG_FILE_SIZE_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.BACKLOG)]
        public int BacklogFileSize
        {
            get => _backlogFileSize;
            set => _backlogFileSize = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(BACKLOG_FILES_COUNT_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = BACKLOG_FILES_COUNT_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.BACKLOG)]
        public int BacklogFilesCount
        {
            get => _backlogFilesCount;
            set => _backlogFilesCount = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(BACKLOG_BUFFER_SIZE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = BACKLOG_BUFFER_SIZE_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.BACKLOG)]
        public int BacklogBufferSize
        {
            get => _backlogBufferSize;
            set => _backlogBufferSize = value;
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(BACKLOG_FLUSH_PERIOD_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = BACKLOG_FLUSH_PERIOD_DISPLAY_NAME, Second = 1)]
        [Category(MonCategories.BACKLOG)]
        public int BacklogFlushPeriod
        {
            get => _backlogFlushPeriod;
            set => _backlogFlushPeriod = value;
        }

        #endregion
    }
}
