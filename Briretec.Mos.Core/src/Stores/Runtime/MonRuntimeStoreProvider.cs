/*
 * Runs a background loop that moves time-series samples from per-series dispatchers into a store,
 * with subclasses supplying the store-specific steps. Callers on other threads never touch the
 * dispatcher collection. They queue add, remove and replace requests, and only the loop applies
 * them, prepares inactive dispatchers in blocks, flushes backlogs, then pulls samples and writes
 * them in blocks. Start creates a cancellation source and launches the loop. Stop cancels it, and
 * the loop then deactivates and clears all dispatchers. Write and prepare failures are counted and
 * logged once per run of failures. The pulled data is then put back or discarded, and the loop
 * waits before retrying.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.License.Errors;
using MoreLinq;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// Subclasses implement dispatcher creation, per-block store preparation and per-block writes,
    /// while this base class owns scheduling, batching, statistics and error handling. TMeta is the
    /// per-dispatcher key returned by preparation and handed to Activate.
    /// </summary>
    public abstract class MonRuntimeStoreProvider<TDtObject, TPrototype, TDispatcher, TAddress, TMeta> :
        MonRuntimeObject<TDtObject, TPrototype, MonRuntimeInfo>,
        IMonRuntimeStoreProvider,
        IMonRuntimeHistorian,
        IMonRuntimeOpcUaOrganize
        where TDtObject : IMonStoreProvider
        where TPrototype : IMonStoreProviderPrototype
        where TDispatcher : IMonTSSController<TMeta>
        where TAddress : IMonStoreAddressPrototype
        where TMeta : MonTSSControllerKey
    {
        #region Fields

        /// <summary>
        /// Uptime milliseconds of the last pull-and-write pass; the loop compares it with
        /// WaitAfterWrite to decide whether to pull again.
        /// </summary>
        private long _saveLastWriteTime;
        /// <summary>
        /// Uptime milliseconds of the last backlog flush, compared with BacklogFlushPeriod
        /// converted to milliseconds.
        /// </summary>
        private long _saveLastFlushBacklogTime;

        /// <summary>
        /// Backlog settings last applied to the dispatchers. When any of these four differs from
        /// the current prototype, ValidateStoreProvider reinitializes every dispatcher's backlog
        /// and then stores the new values.
        /// </summary>
        private MonBacklogMode _savedBacklogMode;
        private int _savedBacklogFileSize;
        private int _savedBacklogFilesCount;
        private int _savedBacklogBufferSize;

        /// <summary>
        /// Set after each successful prepare or write and on every snapshot update, and cleared
        /// after an error is logged, so a run of failures logs one message. It is written both by
        /// UpdateSnapshotCore and by the loop.
        /// </summary>
        private volatile bool _printOperationError;

        /// <summary>
        /// Guards _activatedAgents, which the loop updates in PrepareStoreAsync and ActivatedAgents
        /// copies for readers.
        /// </summary>
        private readonly object _agentLock;
        /// <summary>
        /// Uptime of the last buffer-overflow log line, used to throttle ShowValuesOverflowMessage
        /// to one message per 15 seconds.
        /// </summary>
        private long _lastBufferOverflowTime;
        private readonly object _showMessageLock;

        /// <summary>
        /// Dispatchers currently owned by the loop. Within the code shown, it is changed only from
        /// inside StoreLoopAsync, through ReviseSeries and DisposeAgents.
        /// </summary>
        private readonly MonTSSControllerCollection<TDispatcher, TMeta> _dispatchers;
        /// <summary>
        /// Time series mapped to the dispatcher that served it at the end of the latest prepare
        /// pass.
        /// </summary>
        private readonly Dictionary<MonRuntimeTimeSeries, TDispatcher> _activatedAgents;
        private CancellationTokenRegistration _ctsRegistration;
        /// <summary>
        /// Source for the running loop. A non-null value is what IsStarted means, and Stop sets it
        /// back to null.
        /// </summary>
        private volatile CancellationTokenSource _currentTaskToken;

        /// <summary>
        /// Pending add, remove and replace requests from callers; ReviseSeries drains it on each
        /// loop iteration.
        /// </summary>
        internal readonly ConcurrentQueue<MonControllerQueue> _changesQueue;
        /// <summary>
        /// When its Value is on, the loop runs PrepareStoreAsync and then replaces it with a fresh
        /// instance. ReviseSeries turns it on for new dispatchers and ValidateStoreProvider turns
        /// it on when a re-prepare is requested.
        /// </summary>
        private MonImmutableTrue _prepareSignal;

        /// <summary>
        /// Design properties below mirror the current prototype's settings; UpdateSnapshotCore
        /// refreshes them on each snapshot change.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _maxBufferSize;
        private readonly MonRuntimeSimpleDesignProperty _writeInterval;
        private readonly MonRuntimeSimpleDesignProperty _samplesPerWrite;
        private readonly MonRuntimeSimpleDesignProperty _waitAfterError;
        private readonly MonRuntimeSimpleDesignProperty _maxSeriesPerRequest;
        private readonly MonRuntimeSimpleDesignProperty _interRequestInterval;

        /// <summary>
        /// Diagnostic projections of the statistics properties; each is given its starting value in
        /// the constructor and updated whenever the backing property changes.
        /// </summary>
        private readonly MonRuntimeStatisticProperty<DateTime> _lastResponseUtcTime;
        private readonly MonRuntimeStatisticProperty<DateTime> _lastErrorUtcTime;
        private readonly MonRuntimeStatisticProperty<bool> _demoIsExpired;
        private readonly MonRuntimeStatisticProperty<bool> _hasError;
        private readonly MonRuntimeStatisticProperty<ulong> _goodResponses;
        private readonly MonRuntimeStatisticProperty<ulong> _badResponses;
        private readonly MonRuntimeStatisticProperty<long> _maxWriteDuration;
        private readonly MonRuntimeStatisticProperty<long> _maxPrepareDuration;
        /// <summary>
        /// Index of the block being written in WriteDataAsync; it is reset to 0 once all blocks are
        /// written.
        /// </summary>
        private int _index;
        /// <summary>
        /// Shared by prepare and write timing; the error handlers stop it so a failed pass does not
        /// keep running into the next measurement.
        /// </summary>
        private readonly Stopwatch _writeDuration;

        /// <summary>
        /// Backlog design properties, kept in step with the prototype in the same way as the write
        /// settings.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _backlogFileSize;
        private readonly MonRuntimeSimpleDesignProperty _backlogFilesCount;
        private readonly MonRuntimeSimpleDesignProperty _backlogMode;
        private readonly MonRuntimeSimpleDesignProperty _backlogBufferSize;
        private readonly MonRuntimeSimpleDesignProperty _backlogFlushPeriod;

        /// <summary>
        /// Private handlers behind the public AfterStart and AfterStop events; the loop raises
        /// _afterStart and the cancellation callback raises _afterStop.
        /// </summary>
        private event EventHandler _afterStart;
        private event EventHandler _afterStop;

        #endregion Fields


        #region Events
        /// <summary>
        /// TimeSeriesAdded, TimeSeriesRemoved and ControllerReplaced fire when a request is queued,
        /// before the loop has applied it.
        /// </summary>
        public event EventHandler TimeSeriesAdded;
        public event EventHandler TimeSeriesRemoved;
        /// <summary>
        /// ControllersPrepared fires at the end of a prepare pass, and ControllersPreparing fires
        /// after each prepared block with that block's dispatcher count.
        /// </summary>
        public event EventHandler ControllersPrepared;
        /// <summary>
        /// StoreError fires after a failed iteration has waited WaitAfterError; it does not fire
        /// for cancellation or an expired demo period.
        /// </summary>
        public event EventHandler<Exception> StoreError;
        public event EventHandler ControllerReplaced;
        public event EventHandler<int> ControllersPreparing;
        /// <summary>
        /// DiscardDataEvent fires when a MonStoreException asks for the pulled data to be dropped
        /// instead of returned to the dispatchers.
        /// </summary>
        public event EventHandler<MonStoreException> DiscardDataEvent;
        /// <summary>
        /// WriteDataEvent fires after each written block with the total number of samples in that
        /// block.
        /// </summary>
        public event EventHandler<MonWriteDataEventArgs> WriteDataEvent;

        #endregion Events

        /// <summary>
        /// Builds the synchronisation objects, collections and property projections, and sets every
        /// statistic to zero or its default. BacklogFolder is the server backlog path combined with
        /// the creator's Stamp encoded as Base64, which gives each store its own folder.
        /// </summary>
        protected MonRuntimeStoreProvider(TDtObject creator)
            : base(creator)
        {
            _agentLock = new object();
            _showMessageLock = new object();
            _dispatchers = new MonTSSControllerCollection<TDispatcher, TMeta>();
            _activatedAgents = new Dictionary<MonRuntimeTimeSeries, TDispatcher>();
            _changesQueue = new ConcurrentQueue<MonControllerQueue>();
            _prepareSignal = new MonImmutableTrue();
            _writeDuration = new Stopwatch();

            _maxBufferSize =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).MaxBufferSize));
            _writeInterval =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).WaitAfterWrite));
            _samplesPerWrite =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).SamplesPerRequest));
            _waitAfterError =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).WaitAfterError));
            _maxSeriesPerRequest =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).SeriesPerRequest));
            _interRequestInterval =
                this.CreateDesignPropertyProjection(
                    creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).InterRequestInterval));

            {
                var lastResponseUtcTime = this.GetPropertyInfo(x => x.LastResponseUtcTime);
                _lastResponseUtcTime = this.CreateDiagnosticPropertyProjection<DateTime>(this, lastResponseUtcTime);
                _lastResponseUtcTime.UpdateValue(default(DateTime));
            }

            {
                var lastErrorUtcTime = this.GetPropertyInfo(x => x.LastErrorUtcTime);
                _lastErrorUtcTime = this.CreateDiagnosticPropertyProjection<DateTime>(this, lastErrorUtcTime);
                _lastErrorUtcTime.UpdateValue(default(DateTime));
            }

            {
                var demoIsExpired = this.GetPropertyInfo(x => x.DemoIsExpired);
                _demoIsExpired = this.CreateDiagnosticPropertyProjection<bool>(this, demoIsExpired);
                _demoIsExpired.UpdateValue(false);
            }

            {
                var hasError = this.GetPropertyInfo(x => x.HasError);
                _hasError = this.CreateDiagnosticPropertyProjection<bool>(this, hasError);
                _hasError.UpdateValue(false);
            }

            {
                var goodResponses = this.GetPropertyInfo(x => x.GoodResponses);
                _goodResponses = this.CreateDiagnosticPropertyProjection<ulong>(this, goodResponses);
                _goodResponses.UpdateValue(0ul);
            }

            {
                var badResponses = this.GetPropertyInfo(x => x.BadResponses);
                _badResponses = this.CreateDiagnosticPropertyProjection<ulong>(this, badResponses);
                _badResponses.UpdateValue(0ul);
            }

            {
                var writeDuration = this.GetPropertyInfo(x => x.MaxWriteDuration);
                _maxWriteDuration = this.CreateDiagnosticPropertyProjection<long>(this, writeDuration);
                _maxWriteDuration.UpdateValue(0ul);
            }

            {
                var prepareDuration = this.GetPropertyInfo(x => x.MaxPrepareDuration);
                _maxPrepareDuration = this.CreateDiagnosticPropertyProjection<long>(this, prepareDuration);
                _maxPrepareDuration.UpdateValue(0ul);
            }

            {
                var storeWithDatabaseFolder = creator.Stamp.ToBase64();
                var backlogBasePath = ((IMonServerContext)Context).BacklogPath;

                BacklogFolder = Path.Combine(backlogBasePath, storeWithDatabaseFolder);

                _backlogFileSize =
                    this.CreateDesignPropertyProjection(
                        creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).BacklogFileSize));

                _backlogFilesCount =
                    this.CreateDesignPropertyProjection(
                        creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).BacklogFilesCount));

                _backlogMode =
                    this.CreateDesignPropertyProjection(
                        creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).BacklogMode));

                _backlogBufferSize =
                    this.CreateDesignPropertyProjection(
                        creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).BacklogBufferSize));

                _backlogFlushPeriod =
                    this.CreateDesignPropertyProjection(
                        creator.GetPropertyInfo(x => ((IMonCommonStoreProvider)x).BacklogFlushPeriod));
            }
        }

        /// <summary>
        /// Builds the dispatcher for one series and address. CreateDispatcher then initializes its
        /// backlog with the prototype's backlog mode before the loop adds it.
        /// </summary>
        protected abstract TDispatcher CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, TAddress storeAddress);

        /// <summary>
        /// Prepares one block of dispatchers. The result must carry exactly one agent id per
        /// dispatcher, in the same order, or PrepareStoreAsync throws. blockIndex counts blocks
        /// from 0 within a single prepare pass.
        /// </summary>
        protected abstract Task<MonPrepareResult> PrepareStoreCoreAsync(
            CancellationToken cancellationToken,
            TPrototype prototype,
            TDispatcher[] newDispatchers,
            int blockIndex);

        /// <summary>
        /// Runs on every loop iteration. Turning on the given signal makes ValidateStoreProvider
        /// deactivate every dispatcher and request a new prepare pass for all of them.
        /// </summary>
        protected virtual void ValidateStoreProviderCore(MonImmutableTrue signal, TPrototype prototype)
        {
        }

        /// <summary>
        /// Writes one block of at most SeriesPerRequest dispatcher/sample pairs. If it throws a
        /// MonStoreException with DiscardData set, the pulled samples are dropped; any other
        /// failure returns them to the dispatchers.
        /// </summary>
        protected abstract Task WriteDataCoreAsync(
            CancellationToken cancellationToken,
            TPrototype prototype,
            Tuple<TDispatcher, MonSingleValueDataPoint[]>[] data,
            int blockIndex);

        /// <summary>
        /// Registers the design and diagnostic projections so they appear as properties of this
        /// runtime object.
        /// </summary>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);

            properties.Add(_writeInterval);
            properties.Add(_maxBufferSize);
            properties.Add(_samplesPerWrite);
            properties.Add(_waitAfterError);
            properties.Add(_maxSeriesPerRequest);
            properties.Add(_interRequestInterval);
            properties.Add(_lastResponseUtcTime);
            properties.Add(_lastErrorUtcTime);
            properties.Add(_demoIsExpired);
            properties.Add(_hasError);
            properties.Add(_goodResponses);
            properties.Add(_badResponses);
            properties.Add(_maxWriteDuration);
            properties.Add(_maxPrepareDuration);
            properties.Add(_backlogFileSize);
            properties.Add(_backlogFilesCount);
            properties.Add(_backlogMode);
            properties.Add(_backlogBufferSize);
            properties.Add(_backlogFlushPeriod);
        }

        /// <summary>
        /// Besides mirroring the new settings, re-arms error logging so that the first failure
        /// after a configuration change is reported even during an ongoing run of errors.
        /// </summary>
        protected override void UpdateSnapshotCore(TDtObject creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _writeInterval.UpdateValue(curPrototype.WaitAfterWrite);
            _maxBufferSize.UpdateValue(curPrototype.MaxBufferSize);
            _samplesPerWrite.UpdateValue(curPrototype.SamplesPerRequest);
            _waitAfterError.UpdateValue(curPrototype.WaitAfterError);
            _maxSeriesPerRequest.UpdateValue(curPrototype.SeriesPerRequest);
            _interRequestInterval.UpdateValue(curPrototype.InterRequestInterval);
            _backlogFileSize.UpdateValue(curPrototype.BacklogFileSize);
            _backlogFilesCount.UpdateValue(curPrototype.BacklogFilesCount);
            _backlogMode.UpdateValue(curPrototype.BacklogMode);
            _backlogBufferSize.UpdateValue(curPrototype.BacklogBufferSize);
            _backlogFlushPeriod.UpdateValue(curPrototype.BacklogFlushPeriod);

            _printOperationError = true;
        }

        /// <summary>
        /// Start throws InvalidOperationException if the loop is already running.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
            Start();
        }

        protected override void DeadCore(bool isStopping)
        {
            Stop();
        }

        #region Events

        public event EventHandler AfterStart
        {
            add => _afterStart += value;
            remove => _afterStart -= value;
        }

        public event EventHandler AfterStop
        {
            add => _afterStop += value;
            remove => _afterStop -= value;
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Each of these properties reads the current prototype on every access, so a changed
        /// setting takes effect on the next use without restarting the loop.
        /// </summary>
        protected int InterRequestInterval
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.InterRequestInterval;
            }
        }

        protected int MaxNumberOfSeriesPerRequest
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.SeriesPerRequest;
            }
        }

        private bool IsStarted => _currentTaskToken != null;

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Structure;
        public DateTime LastResponseUtcTime { get; set; }
        public DateTime LastErrorUtcTime { get; set; }

        public string BacklogFolder { get; private set; }

        public MonBacklogMode BacklogMode
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.BacklogMode;
            }
        }

        public int BacklogFileSize
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.BacklogFileSize;
            }
        }

        public int BacklogFilesCount
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.BacklogFilesCount;
            }
        }

        public int BacklogBufferSize
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.BacklogBufferSize;
            }
        }

        public int BacklogFlushPeriod
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                return prot.BacklogFlushPeriod;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while the loop keeps
        /// updating the dictionary.
        /// </summary>
        public ImmutableDictionary<MonRuntimeTimeSeries, TDispatcher> ActivatedAgents
        {
            get
            {
                lock (_agentLock)
                    return _activatedAgents.ToImmutableDictionary();
            }
        }

        /// <summary>
        /// Defaults to unsupported; BeginHistoryRead works only if a subclass overrides
        /// GetHistoryReader.
        /// </summary>
        public virtual MonHistorianCapabilities HistorianCapabilities => MonHistorianCapabilities.Unsupported;
        public bool IsEnabled => true;

        public MonTextId GetId() => (MonTextId)GetId(MonRuntimeStateType.Current);

        /// <summary>
        /// License feature key checked on every loop iteration and also passed to the history
        /// reader.
        /// </summary>
        public string FeatureBase => "hist-data";

        public override MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.PostAction;
        public override MonClientAccessCategory Category => MonClientAccessCategory.Stores;

        /// <summary>
        /// Called after each successfully prepared block and each written block; it bumps the
        /// counter and stamps the response time in both the property and its projection.
        /// </summary>
        public void IncreaseGoodQueries()
        {
            GoodResponses = GoodResponses + 1;
            _goodResponses.UpdateValue(GoodResponses);
            LastResponseUtcTime = DateTime.UtcNow;
            _lastResponseUtcTime.UpdateValue(LastResponseUtcTime);
        }

        public ulong GoodResponses { get; set; }

        /// <summary>
        /// Called once per failed loop iteration, stamping the error time alongside the counter.
        /// </summary>
        public void IncreaseBadQueries()
        {
            BadResponses = BadResponses + 1;
            _badResponses.UpdateValue(BadResponses);
            LastErrorUtcTime = DateTime.UtcNow;
            _lastErrorUtcTime.UpdateValue(LastErrorUtcTime);
        }

        public long MaxWriteDuration { get; set; }
        public long MaxPrepareDuration { get; set; }
        public ulong BadResponses { get; set; }

        /// <summary>
        /// Sets the flag once; nothing shown clears it again.
        /// </summary>
        public void RaiseDemoIsExpired()
        {
            DemoIsExpired = true;
            _demoIsExpired.UpdateValue(DemoIsExpired);
        }

        public bool DemoIsExpired { get; private set; }

        /// <summary>
        ///     Show that there is some connection issue
        /// </summary>
        public bool HasError { get; private set; }

        #endregion Properties

        /// <summary>
        /// Deactivates every dispatcher with the flag true, then clears both the dispatchers and
        /// the pending request queue, so queued adds that were never applied are dropped. The loop
        /// calls it on cancellation and on an expired demo period.
        /// </summary>
        private void DisposeAgents()
        {
            foreach (var dispatcher in _dispatchers)
                dispatcher.Deactivate(true, CancellationToken.None);
            _dispatchers.Clear();
            _changesQueue.Clear();
        }

        /// <summary>
        /// The registered callback runs inside Cancel, so AfterStop is raised and the stop is
        /// logged before the loop has noticed the cancellation and disposed its agents.
        /// closureToken keeps the loop bound to its own source after Stop sets the field to null.
        /// The task returned by StartNew is discarded, so the loop runs unobserved.
        /// </summary>
        protected void Start()
        {
            if (IsStarted)
                throw new InvalidOperationException(
                    Resources.Error_MonRuntimeTimeSeriesStoreProvider_Start_Store_provider_already_started);

            _currentTaskToken = new CancellationTokenSource();
            _ctsRegistration = _currentTaskToken.Token.Register(() =>
            {
                _afterStop?.Invoke(this, EventArgs.Empty);
                Log(Resources.Text_MonRuntimeTimeSeriesStoreProvider_Start_Store_provider_has_stopped,
                    MonLogEventType.Information);
            });
            var closureToken = _currentTaskToken;
            var _ = Task.Factory.StartNew(
                () => StoreLoopAsync(closureToken.Token),
                closureToken.Token,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler.Default);
            Log(Resources.Text_MonRuntimeTimeSeriesStoreProvider_Start_Store_provider_has_started,
                MonLogEventType.Information);
        }

        /// <summary>
        /// Cancels, then disposes the registration and the source and clears the field, so Start
        /// can be called again. The previous loop finishes on its own once it reaches a
        /// cancellation check.
        /// </summary>
        protected void Stop()
        {
            if (IsStarted)
            {
                _currentTaskToken.Cancel();
                _ctsRegistration.SilentDispose();
                _currentTaskToken.SilentDispose();
                _currentTaskToken = null;
            }
        }

        /// <summary>
        /// Only queues the request. The queue item rejects a null current address, and the
        /// dispatcher is created later on the loop.
        /// </summary>
        public void AddController(MonRuntimeTimeSeries series, IMonStoreAddressPrototype addressProt)
        {
            _changesQueue.Enqueue(new MonControllerQueue(series, (TAddress)addressProt, default, MonControllerQueueAction.Add));
            TimeSeriesAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The loop matches the dispatcher to remove by time series only. The previous address is
        /// checked for null but is not otherwise used.
        /// </summary>
        public void RemoveController(MonRuntimeTimeSeries series, IMonStoreAddressPrototype addressProt)
        {
            _changesQueue.Enqueue(new MonControllerQueue(series, default, (TAddress)addressProt,
                MonControllerQueueAction.Remove));
            TimeSeriesRemoved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// On the loop, this removes the series' existing dispatcher and creates a new one for
        /// currentAddress.
        /// </summary>
        public void ReplaceController(MonRuntimeTimeSeries series, IMonStoreAddressPrototype currentAddress,
            IMonStoreAddressPrototype previousAddress)
        {
            _changesQueue.Enqueue(new MonControllerQueue(series, (TAddress)currentAddress, (TAddress)previousAddress,
                MonControllerQueueAction.Replace));
            ControllerReplaced?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Logs only in Overwrite mode, and at most once per 15 000 ms across all series; the lock
        /// keeps concurrent callers from racing on the shared timestamp.
        /// </summary>
        public void ShowValuesOverflowMessage(MonRuntimeTimeSeries timeSeries)
        {
            lock (_showMessageLock)
            {
                if (BacklogMode == MonBacklogMode.Overwrite &&
                    MonDateTimeUtils.IsTimeToEx(ref _lastBufferOverflowTime, 15 * 1000, false))
                {
                    var message = string.Format(
                        Resources.MonRuntimeStoreProvider_The_buffer_of_the_time_series_values_is_full,
                        timeSeries.Id.Text);

                    Log(message, MonLogEventType.Error);
                }
            }
        }

        /// <summary>
        /// Wraps the subclass factory so that every new dispatcher starts with a backlog
        /// initialized for the current mode.
        /// </summary>
        private TDispatcher CreateDispatcher(IMonStoreProviderPrototype proto, MonRuntimeTimeSeries timeSeries,
            TAddress address)
        {
            var controller = CreateDispatcherCore(timeSeries, address);
            controller.InitializeBacklog(proto.BacklogMode);
            return controller;
        }

        /// <summary>
        /// Drains the whole request queue. Remove and Replace deactivate and drop the first
        /// dispatcher for that series; an unknown series is ignored. Add and Replace create a
        /// dispatcher and turn on the signal so that the next prepare pass activates it, while a
        /// plain Remove leaves the signal alone. Cancellation is checked only after an item is
        /// fully applied.
        /// </summary>
        private void ReviseSeries(CancellationToken cancellationToken, MonImmutableTrue signal,
            IMonStoreProviderPrototype proto)
        {
            while (true)
            {
                if(!_changesQueue.TryDequeue(out var queueItem))
                    break;

                if (queueItem.Action == MonControllerQueueAction.Remove ||
                    queueItem.Action == MonControllerQueueAction.Replace)
                {
                    var controller = _dispatchers.FirstOrDefault(x => x.TimeSeries == queueItem.TimeSeries);
                    if (controller != null)
                    {
                        controller.Deactivate(true, cancellationToken);
                        _dispatchers.Remove(controller);
                    }
                }

                if (queueItem.Action == MonControllerQueueAction.Add ||
                    queueItem.Action == MonControllerQueueAction.Replace)
                {
                    var controller = CreateDispatcher(proto, queueItem.TimeSeries, queueItem.CurrentAddress);

                    _dispatchers.Add(controller);

                    signal.TurnOn();
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Activates every inactive dispatcher in blocks of at most SeriesPerRequest, each block
        /// taken from the front of the remaining list. For example, with 250 inactive dispatchers
        /// and SeriesPerRequest 100, it prepares blocks of 100, 100 and 50 with block indexes 0, 1
        /// and 2. Afterwards it records the longest prepare time and maps every dispatcher,
        /// including ones active before this pass, into _activatedAgents.
        /// </summary>
        private async Task PrepareStoreAsync(TPrototype prototype, CancellationToken cancellationToken)
        {
            var disabledDispatchers = _dispatchers.Where(x => !x.IsActive).ToList();

            Log("Prepare Store (Count: " + disabledDispatchers.Count + ")", MonLogEventType.Information);

            var index = 0;

            _writeDuration.Restart();

            while (!disabledDispatchers.IsEmpty())
            {
                // The last block is smaller when fewer dispatchers remain than the per-request
                // limit.
                var numberOfSeriesPreparation = Math.Min(MaxNumberOfSeriesPerRequest, disabledDispatchers.Count);
                var block = new TDispatcher[numberOfSeriesPreparation];
                Array.Copy(disabledDispatchers.ToArray(), block, numberOfSeriesPreparation);

                var result = await PrepareStoreCoreAsync(cancellationToken, prototype, block, index).ConfigureAwait(false);
                IncreaseGoodQueries();

                // Agent ids are matched to dispatchers by position, so a length mismatch would
                // assign ids to the wrong series.
                if (block.Length != result.AgentIds.Count)
                    throw new SomethingWentWrongException(Resources.Error_Common_InvalidArrayLength);

                for (var i = 0; i < block.Length; i++)
                {
                    var dispatcher = block[i];
                    var agentId = result.AgentIds[i];
                    dispatcher.Activate(agentId, cancellationToken);
                }

                disabledDispatchers.RemoveRange(block);

                // Waits InterRequestInterval between blocks only when the subclass asks for it;
                // the selector re-reads the current setting each time.
                if (result.NoIdle)
                    await BriretecUtils.SleepUtilsAsync(s => ((MonRuntimeStoreProvider<TDtObject, TPrototype, TDispatcher, TAddress, TMeta>)s).InterRequestInterval, this,
                        cancellationToken).ConfigureAwait(false);

                // Raised after the optional wait, once the block's dispatchers are active.
                ControllersPreparing?.Invoke(this, block.Length);
                index++;
            }

            _writeDuration.Stop();
            UpdateMaxPrepareDuration(_writeDuration.ElapsedMilliseconds);

            // Uses the indexer for series already present, because Add would throw on a duplicate
            // key.
            lock (_agentLock)
            {
                foreach (var activatedDispatcher in _dispatchers)
                    if (_activatedAgents.ContainsKey(activatedDispatcher.TimeSeries))
                        _activatedAgents[activatedDispatcher.TimeSeries] = activatedDispatcher;
                    else
                        _activatedAgents.Add(activatedDispatcher.TimeSeries, activatedDispatcher);
            }

            ControllersPrepared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the longest prepare duration seen since construction, and only pushes a new value
        /// when it beats the previous maximum.
        /// </summary>
        private void UpdateMaxPrepareDuration(long ms)
        {
            if (ms > MaxPrepareDuration)
            {
                MaxPrepareDuration = ms;
                _maxPrepareDuration.UpdateValue(MaxPrepareDuration);
            }
        }

        private void UpdateMaxWriteDuration(long ms)
        {
            if (ms > MaxWriteDuration)
            {
                MaxWriteDuration = ms;
                _maxWriteDuration.UpdateValue(MaxWriteDuration);
            }
        }

        /// <summary>
        /// First reapplies backlog modes if any backlog setting changed. Then it asks the subclass
        /// whether a re-prepare is needed. If not, it returns without touching the signal, so a
        /// signal already turned on by ReviseSeries stays on. If so, it turns the signal on and
        /// deactivates every dispatcher with the flag false, which makes the next prepare pass
        /// treat all of them as inactive.
        /// </summary>
        private void ValidateStoreProvider(MonImmutableTrue signal, TPrototype prototype,
            CancellationToken cancellationToken)
        {
            if (_savedBacklogMode != prototype.BacklogMode ||
                prototype.BacklogFileSize != _savedBacklogFileSize ||
                prototype.BacklogFilesCount != _savedBacklogFilesCount ||
                prototype.BacklogBufferSize != _savedBacklogBufferSize)
            {
                foreach (var dispatcher in _dispatchers)
                    dispatcher.InitializeBacklog(prototype.BacklogMode);

                _savedBacklogMode = prototype.BacklogMode;
                _savedBacklogFileSize = prototype.BacklogFileSize;
                _savedBacklogFilesCount = prototype.BacklogFilesCount;
                _savedBacklogBufferSize = prototype.BacklogBufferSize;
            }

            var turnOnRequested = new MonImmutableTrue();

            ValidateStoreProviderCore(turnOnRequested, prototype);

            if (turnOnRequested.Value)
                signal.TurnOn();
            else
                return;

            if (!signal.Value)
                return;

            foreach (var dispatcher in _dispatchers)
                dispatcher.Deactivate(false, cancellationToken);
        }

        /// <summary>
        /// Splits the pulled pairs into blocks of SeriesPerRequest and writes them in order. For
        /// example, 250 pairs with a size of 100 give count 2 + 1 = 3 blocks: [0,100), [100,200)
        /// and [200,250). After every block, including the last, it raises WriteDataEvent, counts a
        /// good response and waits InterRequestInterval. A failing block aborts the remaining
        /// blocks.
        /// </summary>
        private async Task WriteDataAsync(TPrototype prototype,
                                    Tuple<TDispatcher, MonSingleValueDataPoint[]>[] data,
                                    CancellationToken cancellationToken)
        {
            var size = MaxNumberOfSeriesPerRequest;
            var count = data.Length / size;

            if (data.Length % size > 0)
                count += 1;

            _writeDuration.Restart();

            for (_index = 0; _index < count; _index++)
            {
                if (data.IsEmpty() || _index >= data.Length)
                    _index = 0;
                else
                {
                    var min = _index * size;
                    var length = data.Length - min;
                    var max = min + Math.Min(size, length);

                    var block = new List<Tuple<TDispatcher, MonSingleValueDataPoint[]>>();
                    for (var i = min; i < max; i++)
                    {
                        block.Add(data[i]);
                    }

                    await WriteDataCoreAsync(cancellationToken, prototype, block.ToArray(), _index).ConfigureAwait(false);

                    var eventArgs = new MonWriteDataEventArgs(block.Sum(x => x.Item2.Length));
                    WriteDataEvent?.Invoke(this, eventArgs);

                    IncreaseGoodQueries();
                    await BriretecUtils
                        .SleepUtilsAsync(x => ((MonRuntimeStoreProvider<TDtObject, TPrototype, TDispatcher, TAddress, TMeta>)x).InterRequestInterval, this,
                            cancellationToken)
                        .ConfigureAwait(false);
                }
            }

            _writeDuration.Stop();
            UpdateMaxWriteDuration(_writeDuration.ElapsedMilliseconds);
            _index = 0;
        }

        /// <summary>
        /// One iteration checks the license, applies queued requests, validates settings, flushes
        /// backlogs when due, prepares when signalled, and writes when WaitAfterWrite has elapsed,
        /// then pauses. Preparing before writing ensures that newly added series are active before
        /// data is pulled. The loop ends only through an OperationCanceledException reaching the
        /// outer catch.
        /// </summary>
        private async Task StoreLoopAsync(CancellationToken cancellationToken)
        {
            _afterStart?.Invoke(this, EventArgs.Empty);
            try
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    GetKnownState(MonRuntimeStateType.Current, out TPrototype prot);
                    try
                    {
                        // An expired demo period throws here before any queued request is applied;
                        // the handler below disposes the dispatchers, and the loop keeps running
                        // and repeats the check on each iteration.
                        RuntimeContext.LicenseManager.ThrowWhenExpired(FeatureBase);

                        ReviseSeries(cancellationToken, _prepareSignal, prot);
                        ValidateStoreProvider(_prepareSignal, prot, cancellationToken);

                        // Backlogs are flushed only in modes other than Overwrite, once every
                        // BacklogFlushPeriod seconds.
                        if (BacklogMode != MonBacklogMode.Overwrite &&
                            MonDateTimeUtils.IsTimeTo(_saveLastFlushBacklogTime,
                                (uint) (BacklogFlushPeriod * 1000)))
                        {
                            foreach (var dispatcher in _dispatchers)
                                await dispatcher.FlushAsync(cancellationToken).ConfigureAwait(false);

                            _saveLastFlushBacklogTime = MonDateTimeUtils.UptimeMilliseconds;
                        }

                        var error = false;
                        try
                        {
                            if (_prepareSignal.Value)
                            {
                                await PrepareStoreAsync(prot, cancellationToken).ConfigureAwait(false);
                                _printOperationError = true;
                                HasError = false;
                                _hasError.UpdateValue(HasError);
                                _prepareSignal = new MonImmutableTrue();
                            }

                            if (MonDateTimeUtils.IsTimeTo(_saveLastWriteTime, (uint) prot.WaitAfterWrite))
                            {
                                var data = await _dispatchers
                                    .PullDataAsync(prot.SamplesPerRequest, prot.BacklogMode, cancellationToken)
                                    .ConfigureAwait(false);

                                // When there is nothing to write, the write timer is still reset,
                                // so the next pull waits a full WaitAfterWrite interval. continue
                                // skips the pause at the end of the iteration, but the finally
                                // block still resets the dispatchers' data.
                                if (data.IsEmpty())
                                {
                                    _saveLastWriteTime = MonDateTimeUtils.UptimeMilliseconds;
                                    continue;
                                }

                                await WriteDataAsync(prot, data, cancellationToken).ConfigureAwait(false);

                                _saveLastWriteTime = MonDateTimeUtils.UptimeMilliseconds;
                                _printOperationError = true;
                                HasError = false;
                                _hasError.UpdateValue(HasError);
                            }
                        }
                        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        catch (Exception ex)
                        {
                            error = true;
                            _writeDuration.Stop();

                            var discardData = false;
                            if (ex is MonStoreException exx)
                                discardData = exx.DiscardData;

                            // PutDataBack is used unless the exception is a MonStoreException that
                            // explicitly asks for the data to be discarded.
                            if (!discardData)
                                _dispatchers.PutDataBack(cancellationToken);
                            else
                                DiscardDataEvent?.Invoke(this, (MonStoreException) ex);

                            IncreaseBadQueries();

                            if (_printOperationError)
                            {
                                var message = string.Format(
                                    Resources.Error_RuntimeStoreProvider_Unable_to_write_or_prepare_data,
                                    ex.Message ?? string.Empty);
                                Log(message, MonLogEventType.Error);
                                _printOperationError = false;
                            }

                            if (!HasError)
                            {
                                HasError = true;
                                _hasError.UpdateValue(HasError);
                            }

                            // The selector reads WaitAfterError from the current prototype, so a
                            // changed setting applies to the very next wait.
                            await BriretecUtils
                                .SleepUtilsAsync(
                                    x =>
                                    {
                                        ((MonRuntimeStoreProvider<TDtObject, TPrototype, TDispatcher, TAddress, TMeta>)x)
                                            .GetKnownState(MonRuntimeStateType.Current, out TPrototype prototype);
                                        return prototype.WaitAfterError;
                                    }, this,
                                    cancellationToken)
                                .ConfigureAwait(false);

                            StoreError?.Invoke(this, ex);
                        }
                        finally
                        {
                            // Runs after success, failure and cancellation alike, passing whether
                            // this iteration failed.
                            await _dispatchers.ResetDataAsync(error, cancellationToken).ConfigureAwait(false);
                        }
                    }
                    catch (MonDemoPeriodExpiredException)
                    {
                        _writeDuration.Stop();
                        DisposeAgents();
                        RaiseDemoIsExpired();
                    }

                    // Pause between iterations; the cancellation token ends it early when Stop is
                    // called.
                    await MonClock.WaitAsync(2, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                _writeDuration.Stop();
                DisposeAgents();
            }
        }

        /// <summary>
        /// Delegates to the subclass's history reader, passing this provider's feature key; without
        /// an override of GetHistoryReader it throws NotSupportedException.
        /// </summary>
        public IEnumerable<MonReadHistoryGroupBase> BeginHistoryRead(MonReadHistoryParameters @params,
            IEnumerable<(int key, IMonHistoryItemInfoProvider info, IAggregateCalculator c,
                MonHistoryContinuePoint continuePoint)> itemsToRead)
        {
            return GetHistoryReader().BeginHistoryRead(FeatureBase, @params, itemsToRead);
        }

        protected virtual IMonHistoryReaderBase GetHistoryReader()
        {
            throw new NotSupportedException();
        }

        #region Nested Classes

        /// <summary>
        /// Result of preparing one block: AgentIds are matched to the block's dispatchers by
        /// position, and NoIdle asks the loop to wait InterRequestInterval before the next block.
        /// The single-argument constructor sets NoIdle to false.
        /// </summary>
        public class MonPrepareResult
        {
            public MonPrepareResult(IList<TMeta> agentIds) : this(agentIds, false)
            {
            }

            public MonPrepareResult(IList<TMeta> agentIds, bool noIdle)
            {
                AgentIds = agentIds;
                NoIdle = noIdle;
            }

            public IList<TMeta> AgentIds { get; }

            public bool NoIdle { get; }
        }

        /// <summary>
        /// A queued change for one series. The constructor requires the addresses that the action
        /// uses: the current address for Add, the previous address for Remove, and both for
        /// Replace. It rejects any other action value.
        /// </summary>
        internal class MonControllerQueue
        {
            public MonControllerQueue(MonRuntimeTimeSeries timeSeries, TAddress currentAddress, TAddress previousAddress, MonControllerQueueAction action)
            {
                TimeSeries = timeSeries ?? throw new ArgumentNullException(nameof(timeSeries));

                switch (action)
                {
                    case MonControllerQueueAction.Add:
                        if (currentAddress == null)
                            throw new ArgumentNullException(nameof(currentAddress));
                        break;

                    case MonControllerQueueAction.Remove:
                        if (previousAddress == null)
                            throw new ArgumentNullException(nameof(previousAddress));
                        break;

                    case MonControllerQueueAction.Replace:
                        if (currentAddress == null || previousAddress == null)
                            throw new ArgumentNullException();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(action), action, null);
                }

                CurrentAddress = currentAddress;
                PreviousAddress = previousAddress;
                Action = action;
            }

            public MonRuntimeTimeSeries TimeSeries { get; }
            public TAddress CurrentAddress { get; }
            public TAddress PreviousAddress { get; }
            public MonControllerQueueAction Action { get; }
        }

        #endregion Nested classes
    }
}
