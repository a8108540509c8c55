/*
 * Keeps a sorted list of obtainers for one device and attaches tags to them, then polls those
 * obtainers through one shared enumerator. Attach, Detach and Replace only queue subjects into a
 * ready/busy collection. BeginCycleCore starts processing that queue, and the collection's
 * whitelist callback attaches each tag to a matching obtainer or creates a new one.
 * CommonActionAsync checks unsolicited data first and then runs PollAsync, which moves through the
 * list according to the polling mode. EndCycle closes the processing scope, drops empty obtainers
 * after tag changes and returns the delay before the next cycle. Every change to the list must be
 * followed by recreating the enumerator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using MoreLinq;
using NLog;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Attach, Detach and Replace cast the incoming IMonDataAddressPrototype to TBaseAddress, so an
    /// address of another type fails with an InvalidCastException before anything is queued.
    /// </summary>
    public abstract class MonObtainService<TDriver, TDevice, TObtainer, TBaseAddress> : MonCycleService<TDevice>,
        IMonPrototypedService<TDevice>, IMonObtainService<TBaseAddress>, IMonObtainServiceBase, IMonAsyncJobConsumer,
        IMonDeviceServiceBase, IEnumerable<IMonBaseObtainer>, System.Collections.IEnumerable, IMonCommonActionProducer,
        IMonChangesConsumer, IMonUnsolicitedDataConsumer, IMonReleasingService, IMonPropertyProducer
        where TDriver : IMonDeviceDriver
        where TDevice : IMonDevicePrototype
        where TObtainer : IMonBaseObtainer
        where TBaseAddress : IMonDataAddressPrototype
    {
        public event EventHandler AddEnqueued;
        public event EventHandler RemoveEnqueued;
        public event EventHandler ReplaceEnqueued;
        public event EventHandler TagAttached;
        public event EventHandler TagDetached;
        public event EventHandler ApplyChangesCompleted;


        public event EventHandler ObtainerRemoved;

        /// <summary>
        /// EndCycle returns this delay while the ready/busy collection still has work in progress,
        /// so the next cycle comes back after 500 ms instead of waiting indefinitely.
        /// </summary>
        public const int WAIT_FOR_PROCESS_MILLIS = 500;

        /// <summary>
        /// Lets a polling failure be logged only once after a success, a restore or a prototype
        /// change; the catch block in PollAsync clears it after logging.
        /// </summary>
        private volatile bool _printError;
        /// <summary>
        /// Controls the PollAsync loop, which runs only while the stage is DoNext; RestoreCore and
        /// a polling-mode change reset it to Initial, and PollNext sets DoNext.
        /// </summary>
        private MonPollingStage _pollingStage;
        private IDisposable _finalizer;
        /// <summary>
        /// Ordered by the subclass Comparer, and created in InitializeInstance, so it is null until
        /// that call; its order decides both which obtainer gets a tag first and the polling order.
        /// </summary>
        private MonSortedList<IMonBaseObtainer> _obtainerList;
        /// <summary>
        /// Cursor that persists across PollAsync calls, so KeepPolling resumes where the previous
        /// call stopped; it is replaced whenever an obtainer is added to or removed from the list.
        /// </summary>
        private IEnumerator<IMonBaseObtainer> _enumerator;
        /// <summary>
        /// Turned on each time a tag is attached or detached; EndCycle reads Value to decide
        /// whether to prune empty obtainers and then swaps in a new instance.
        /// </summary>
        private MonImmutableTrue _hasChanges = new MonImmutableTrue();
        /// <summary>
        /// Times each unsolicited-data scan so that the longest duration can be recorded in
        /// MaxScanDuration.
        /// </summary>
        private readonly Stopwatch _scanStopwatch = new Stopwatch();
        
        private readonly MonReadyBusyCollectionImpl _readyBusyCollection;
        /// <summary>
        /// Starts as false, is exposed through FillProperties and is set to true by DemandPoll.
        /// </summary>
        private readonly MonRuntimeDemandPollProperty _runDemandPollProperty;

        /// <summary>
        /// The collection gets a back-reference to this service so that its callback can reach the
        /// obtainer list, the prototype and the hooks.
        /// </summary>
        protected MonObtainService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
            _readyBusyCollection = new MonReadyBusyCollectionImpl(this);
            _runDemandPollProperty = new MonRuntimeDemandPollProperty(owner);
            _runDemandPollProperty.UpdateValue(false);
        }

        /// <summary>
        /// Hands release to the ready/busy collection and writes a diagnostic log entry; the
        /// obtainer list is not touched here.
        /// </summary>
        public void Release()
        {
            _readyBusyCollection.Release();
            const string informatiom = "MonObtainService was released";
            Owner.Log(informatiom, MonLogEventType.Diagnostic);
        }

        /// <summary>
        /// Adds the demand-poll property when it exists; the field is readonly and assigned in the
        /// constructor.
        /// </summary>
        public void FillProperties(MonRuntimeObjectPropertyCollection collection)
        {
            if (_runDemandPollProperty != null)
            {
                collection.Add(_runDemandPollProperty);
            }
        }

        public void FixPropertyCollection(MonRuntimeObjectPropertyCollection collection)
        {
            
        }

        /// <summary>
        /// Queue item that pairs a tag with its address and update rate; equality and hash use only
        /// Tag, so the collection treats any two subjects for the same tag as one item, whatever
        /// their address or rate.
        /// </summary>
        public class MonReadyBusySubject : IMonRuntimeReadyBusyObject, IEquatable<MonReadyBusySubject>
        {

            /// <summary>
            /// Address and tag must be given; the update rate is stored as it is and later picks
            /// the obtainer through CanBeAttached.
            /// </summary>
            public MonReadyBusySubject(TBaseAddress address, MonRuntimeTag tag, uint updateRate)
            {
                if (address == null) throw new ArgumentNullException(nameof(address));

                Address = address;
                Tag = tag ?? throw new ArgumentNullException(nameof(tag));
                UpdateRate = updateRate;
            }

            public bool Equals(MonReadyBusySubject other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return Equals(Tag, other.Tag);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // Requires the exact same runtime type, so a derived subject never equals a base
                // one even when the tags match.
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((MonReadyBusySubject) obj);
            }

            public override int GetHashCode()
            {
                if (Tag == null)
                {
                    return 0;
                }

                return Tag.GetHashCode();
            }

            public static bool operator ==(MonReadyBusySubject left, MonReadyBusySubject right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(MonReadyBusySubject left, MonReadyBusySubject right)
            {
                return !Equals(left, right);
            }


            public uint UpdateRate
            {
                get;
            }

            public TBaseAddress Address
            {
                get;
            }


            /// <summary>
            /// Reads and writes go straight to the tag, so the ready/busy state lives on the tag
            /// and not on this subject.
            /// </summary>
            public MonReadyBusyState State
            {
                get => Tag.State;
                set => Tag.State = value;
            }

            public MonRuntimeTag Tag
            {
                get;
            }
        }

        /// <summary>
        /// Turns the collection's whitelist actions into attach and detach calls on the owning
        /// service's obtainers.
        /// </summary>
        public class MonReadyBusyCollectionImpl : MonReadyBusyCollection<MonReadyBusySubject>
        {
            
            private readonly MonObtainService<TDriver, TDevice, TObtainer, TBaseAddress> _service;

            public MonReadyBusyCollectionImpl(MonObtainService<TDriver, TDevice, TObtainer,
                TBaseAddress> service)
            {
                _service = service;
            }

            /// <summary>
            /// For Added, the tag goes to the first obtainer in list order that accepts the address
            /// and rate; otherwise a new obtainer is created, initialized, inserted and then
            /// attached. For Removed, the same lookup finds the obtainer to detach from.
            /// </summary>
            protected override void OnWhitelistAction(MonReadyBusyListAction action,
                MonReadyBusyItemInfo<MonReadyBusySubject> item)
            {
                base.OnWhitelistAction(action, item);

                if (action == MonReadyBusyListAction.Added)
                {
                 
                    var obtainer = _service._obtainerList.FirstOrDefault(x => x.CanBeAttached(item.Subject.Address, item.Subject.UpdateRate));

                    if (obtainer != null)
                    {
                        obtainer.Attach(item.Subject.Address, item.Subject.Tag);
                    }
                    else
                    {
                        obtainer = _service.CreateObtainer(item.Subject.UpdateRate, item.Subject.Address, _service.CyclePrototype);
                        obtainer.Initialize(_service.CyclePrototype);
                        _service._obtainerList.Add(obtainer);
                        // The list has just changed, so the polling enumerator is rebuilt over the
                        // new contents; PollAsync will start again from its beginning.
                        _service._enumerator.Dispose();
                        _service._enumerator = _service._obtainerList.GetEnumerator();
                        obtainer.Attach(item.Subject.Address, item.Subject.Tag);
                    }

                    // Counted once per added tag, whether the tag joined an existing obtainer or a
                    // new one.
                    _service.TagCount++;

                    // When the cycle or the channel is disabled no poll will deliver a value, so
                    // the tag at once gets a fallback value with the disabled status and the
                    // current UTC time.
                    if (!_service.CyclePrototype.Enabled || !_service.Owner.Gcs.ChannelEnabled)
                    {
                        var address = item.Subject.Address;
                      
                        var dataValue = MonRawValueState.Fallback(address.DataType, 
                            (MonRuntimeValueStatus) MonMosUtils.DisabledStatus, DateTime.UtcNow, null, false);
                      
                        var changes =
                            new MonTagValueChangedArgs(address, address.GetHashCode(), new[]
                            {
                                dataValue
                            }, MonSourceValuesOrder.Unspecified);

                        item.Subject.Tag.UpdateState(_service.Owner, changes, null);
                        

                    }
                    
                    // The subclass hook runs after the tag is attached and counted, and before the
                    // change flag and TagAttached event.
                    _service.AfterAddAddressInterceptor(obtainer, item.Subject.Address, item.Subject.UpdateRate, item.Subject.Tag);
                    _service._hasChanges.TurnOn();
                    _service.TagAttached?.Invoke(this, EventArgs.Empty);
                }
                else if (action == MonReadyBusyListAction.Removed)
                {
                    // If no obtainer matches, the removal is ignored: TagCount stays the same and
                    // neither the hook nor TagDetached runs.
                    var obtainer =
                        _service._obtainerList.FirstOrDefault(x => x.CanBeAttached(item.Subject.Address, item.Subject.UpdateRate));
                    if (obtainer != null)
                    {
                        // The info is read before Detach so that the interceptor gets the address
                        // details as they were while the tag was attached.
                        obtainer.TryGetInfo(item.Subject.Address, out var obtainerInfo);
                        obtainer.Detach(item.Subject.Address, item.Subject.Tag);
                        _service.TagCount--;
                        _service.AfterRemoveAddressInterceptor(obtainer, obtainerInfo, item.Subject.Address, item.Subject.UpdateRate, item.Subject.Tag);
                        _service._hasChanges.TurnOn();
                        _service.TagDetached?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // Only Added and Removed are handled; any other action throws.
                    throw new SomethingWentWrongException(
                        $"{nameof(MonObtainService<TDriver, TDevice, TObtainer, TBaseAddress>)} -> Not supported action: {action}");
                }
            }

            protected override bool RespectPriority => false;

            /// <summary>
            /// Uses the lock object exposed by MonRuntimeTag, so whitelist processing shares that
            /// lock with tag-state changes.
            /// </summary>
            protected override object ReadyBusyLock => MonRuntimeTag.Lock;
        }

        /// <summary>
        /// Must run before any member that uses the obtainer list or the enumerator, since both are
        /// created here.
        /// </summary>
        public override void InitializeInstance()
        {
            base.InitializeInstance();
            _obtainerList = new MonSortedList<IMonBaseObtainer>(Comparer);
            _pollingStage = MonPollingStage.Initial;
            _enumerator = _obtainerList.GetEnumerator();
        }

        /// <summary>
        /// A null old prototype counts as a mode change, so the first prototype also resets the
        /// stage; error logging is turned back on in every case.
        /// </summary>
        public void PrototypeChanged(IMonServerContext context, TDevice @old, TDevice @new)
        {
            _printError = true;
            if (@new.PollingMode != @old?.PollingMode)
            {
                _pollingStage = MonPollingStage.Initial;
            }
        }

        /// <summary>
        /// The disposable from ProcessItems is kept open until EndCycle, so queued attach and
        /// detach work is applied within the cycle's scope.
        /// </summary>
        protected override void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            base.BeginCycleCore(channel);
            _finalizer = _readyBusyCollection.ProcessItems();
        }

        /// <summary>
        /// Expects BeginCycleCore to have run for this cycle, since it disposes the scope stored
        /// there before pruning.
        /// </summary>
        public override int EndCycle()
        {
            base.EndCycle();

            _finalizer.Dispose();
            _finalizer = null;

            if (_hasChanges.Value)
            {
                if (_obtainerList.Any(i => i.IsEmpty))
                {
                    // Empty obtainers are collected first and removed afterwards, because removing
                    // from the list inside its own foreach would break the enumeration.
                    List<IMonBaseObtainer> detach = new List<IMonBaseObtainer>();
                    foreach (var item in _obtainerList)
                    {
                        if (item.IsEmpty) detach.Add(item);
                    }
                    foreach (var item in detach)
                    {
                        _obtainerList.Remove(item);
                        // The enumerator is rebuilt and ObtainerRemoved is raised once for each
                        // removed obtainer.
                        _enumerator.Dispose();
                        _enumerator = _obtainerList.GetEnumerator();
                        ObtainerRemoved?.Invoke(this, EventArgs.Empty);
                    }
                }
                _hasChanges = new MonImmutableTrue();
            }

            // No work in progress means no timed wake-up is needed; otherwise the cycle comes back
            // after WAIT_FOR_PROCESS_MILLIS.
            if (!_readyBusyCollection.InProgress)
            {
                return MonDateTimeUtils.InfinityDelay;
            }
            else
            {
                return WAIT_FOR_PROCESS_MILLIS;
            }
        }

        /// <summary>
        /// Called only from the Added path when no existing obtainer accepts the address and rate;
        /// the result is initialized, inserted into the list and then given the tag.
        /// </summary>
        protected abstract IMonBaseObtainer CreateObtainer(uint updateRate, TBaseAddress address, TDevice prototype);

        /// <summary>
        /// Read once in InitializeInstance to order the obtainer list.
        /// </summary>
        protected abstract IComparer<IMonBaseObtainer> Comparer { get; }

        /// <summary>
        /// Lets the collection make its short processing pass when a cycle is canceled.
        /// </summary>
        public override void CycleCanceled(MonCauseOfCancellation causeOfCancellation)
        {
            base.CycleCanceled(causeOfCancellation);
            _readyBusyCollection.ProcessItemsShort();
        }

        /// <summary>
        /// Every obtainer inspects the prototype before any of them applies changes. HasChanges is
        /// read just before each obtainer applies, and the event fires if any obtainer or the
        /// service flag reported changes.
        /// </summary>
        public virtual void ApplyChanges(CancellationToken cancellationToken)
        {
            foreach (var obtainer in _obtainerList)
            {
                obtainer.Inspect(CyclePrototype);
            }

            var hasChanges = false;
            foreach (var obtainer in _obtainerList)
            {
                if (obtainer.HasChanges) hasChanges = true;
                obtainer.ApplyChanges(CyclePrototype, cancellationToken);
            }
            
            if (hasChanges || _hasChanges.Value)
            {
                ApplyChangesCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Works out from the prototype and the status whether obtainers keep their last values,
        /// then passes the status to every obtainer.
        /// </summary>
        public void ChangeStates(MonRuntimeValueStatus status, Exception exception,
            MonUpdateStatusLevel level)
        {
            var keepLast = MonMosUtils.TranslateToKeepValue(CyclePrototype, status);
            ChangeStates(status, exception, level, keepLast);
        }

        public void ChangeStates(MonRuntimeValueStatus status, Exception exception,
            MonUpdateStatusLevel level, bool keepLast)
        {
            foreach (var obtainer in _obtainerList)
            {
                obtainer.ChangeStates(status, exception, level, keepLast);
            }
        }


        /// <summary>
        /// After each obtainer restores, the shared enumerator is rewound and the stage set to
        /// Initial, so polling starts again from the first obtainer.
        /// </summary>
        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            base.RestoreCore(causeOfRestore);

            _printError = true;

            _obtainerList.ForEach(i => i.Restore(causeOfRestore));

            _enumerator.Reset();
            _pollingStage = MonPollingStage.Initial;
        }

        /// <summary>
        /// Only queues the subject; the obtainer attach happens later in OnWhitelistAction while
        /// the collection processes its items.
        /// </summary>
        public void Attach(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address)
        {
            var item = new MonReadyBusySubject((TBaseAddress) address, tag, updateRate);
            _readyBusyCollection.Add(item, true, 0);
            AddEnqueued?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A dead tag is removed with its own cause, so the collection can tell that case apart
        /// from a normal removal.
        /// </summary>
        public void Detach(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address)
        {
            var cause = tag.IsDead ? MonReadyBusyRemoveCause.RemoveCauseTagIsDead
                : MonReadyBusyRemoveCause.NewValueReceived;

            var item = new MonReadyBusySubject((TBaseAddress) address, tag, updateRate);
            _readyBusyCollection.Remove(item, cause);
            RemoveEnqueued?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both subjects carry the same tag and are therefore equal, so the collection swaps the
        /// item's address and rate under one identity.
        /// </summary>
        public void Replace(MonRuntimeTag tag, uint currentUpdateRate, IMonDataAddressPrototype currentAddress,
            uint previousUpdateRate, IMonDataAddressPrototype previousAddress)
        {
            var previous = new MonReadyBusySubject((TBaseAddress) previousAddress, tag, previousUpdateRate);
            var current = new MonReadyBusySubject((TBaseAddress) currentAddress, tag, currentUpdateRate);

            _readyBusyCollection.Replace(previous, current, true, 0);
            ReplaceEnqueued?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hook with an empty default body; it runs only when a matching obtainer was found and the
        /// tag detached.
        /// </summary>
        protected virtual void AfterRemoveAddressInterceptor(IMonBaseObtainer obtainer, MonObtainerAddressInfo obtainerInfo ,TBaseAddress address, uint oldUpdateRate, IMonSomeTag tag) { }

        protected virtual void AfterAddAddressInterceptor(IMonBaseObtainer obtainer, TBaseAddress address, uint newUpdateRate, IMonSomeTag tag) { }

        /// <summary>
        /// Each obtainer adds its finished asynchronous operations to the shared readyList.
        /// </summary>
        public void CheckCompletedAsyncJobs(IList<MonAwaitExecutionItem> readyList)
        {
            _obtainerList.ForEach(i => i.CheckAsyncOperations(CyclePrototype, readyList));
        }

        /// <summary>
        /// Reads the channel service's current driver once and gives it to every obtainer's
        /// unsolicited-message check.
        /// </summary>
        public void CheckUnsolicitedData()
        {
            var cs = Owner.Gcs.GetChannelService<TDriver>();
            _obtainerList.ForEach(i => i.CheckUnsolicitedMessages(cs.CurrentDriver(), CyclePrototype));
        }

        /// <summary>
        /// Unsolicited data is handled before polling; the method always returns null instead of
        /// await items.
        /// </summary>
        public async Task<IEnumerable<MonAwaitExecutionItem>> CommonActionAsync(CancellationToken cancellationToken)
        {
            var channelService = Owner.Gcs.GetChannelService<TDriver>();
            ProcessUnsolicitedData(channelService, cancellationToken);
            await PollAsync(channelService, cancellationToken).ConfigureAwait(false);
            return null;
        }
        

        /// <summary>
        /// The communication state, error logging and inter-request delay are updated only when
        /// PollAsync returns true; a false result moves on at once.
        /// </summary>
        private async Task PollNextAsync(IMonBaseObtainer controller, IMonChannelService<TDriver> channelService,
            CancellationToken cancellationToken)
        {
            if (await controller
                .PollAsync(CyclePrototype, channelService.CurrentDriver(), cancellationToken).ConfigureAwait(false))
            {
                // once we complete successful request
                // we need to change current state of service
                Owner.DiagnosticService.SetCommunicationState(true);
                _printError = true;
                // Converts the delay value, passed as object, to int for the sleep helper.
                static int Delegate(object s) => (int) s;
                await BriretecUtils
                    .SleepUtilsAsync(Delegate, CyclePrototype.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs only when at least one obtainer supports unsolicited values, and raises
        /// MaxScanDuration when a scan takes longer than the stored maximum. Exceptions are
        /// swallowed, so PollAsync still runs afterwards.
        /// </summary>
        private void ProcessUnsolicitedData(IMonChannelService<TDriver> channelService,
            CancellationToken cancellationToken)
        {
            try
            {
                if (CanReceiveUnsolicitedValues)
                {
                    _scanStopwatch.Restart();

                    if (channelService.CurrentDriver().HasUnsolicitedData)
                    {
                        // Notifies every unsolicited-data consumer of the owner, this service
                        // included.
                        Owner.Iterate<IMonUnsolicitedDataConsumer>(s => { s.CheckUnsolicitedData(); });
                    }

                    _scanStopwatch.Stop();

                    if (Owner.DiagnosticService.MaxScanDuration.Value < _scanStopwatch.ElapsedMilliseconds)
                    {
                        Owner.DiagnosticService.MaxScanDuration.Value =
                            _scanStopwatch.ElapsedMilliseconds;
                    }
                }
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// KeepPolling forces DoNext on each call and makes one pass over the list. OnDemand keeps
        /// the stage as it is, so its loop runs only after PollNext has set DoNext.
        /// </summary>
        private async Task PollAsync(IMonChannelService<TDriver> channelService, CancellationToken cancellationToken)
        {
            var enumeratorWasReset = false;
            var pollingMode = CyclePrototype.PollingMode;
            switch (pollingMode)
            {
                case MonPollingMode.KeepPolling:
                    _pollingStage = MonPollingStage.DoNext;
                    break;
            }

            while (_pollingStage == MonPollingStage.DoNext)
            {
                IMonBaseObtainer obtainer = null;

                var error = false;
                var polled = false;
                try
                {
                    // A null Current is skipped with continue; the finally block still runs and
                    // advances the enumerator.
                    obtainer = _enumerator.Current;

                    if (obtainer == null)
                        continue;

                    // KeepPolling starts only obtainers that report ready, OnDemand starts any of
                    // them, and neither restarts an obtainer that is already busy.
                    if (((pollingMode == MonPollingMode.KeepPolling && obtainer.IsReady) ||
                        pollingMode == MonPollingMode.OnDemand) && !obtainer.IsBusy)
                    {
                        var driver = channelService.CurrentDriver();
                        obtainer.Start(driver, cancellationToken);
                    }

                    if (obtainer.IsBusy)
                    {
                        await PollNextAsync(obtainer, channelService, cancellationToken).ConfigureAwait(false);
                        polled = true;
                    }

                    // The early returns below leave through the finally block, so the enumerator
                    // is already advanced when the next call resumes.
                    if (!_readyBusyCollection.IsWhitelisted)
                    {
                        return;
                    }

                    if (IsPrototypeChanged || Owner.Gcs.IsPrototypeChanged)
                    {
                        return;
                    }

                    if (CyclePrototype.PollingMode == MonPollingMode.KeepPolling)
                    {
                        // In KeepPolling, polling stops for this call when any write service has a
                        // queued job.
                        if (Owner.GetServices<IMonWriteServiceBase>().Any(s => s.HasQueuedJob))
                        {
                            return;
                        }
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (Exception ex)
                {
                    error = true;

                    if (ex is OperationCanceledException)
                    {
                        // A cancellation rethrows only if this call's token was canceled; any
                        // other OperationCanceledException is handled as an ordinary polling
                        // error.
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    Owner.DiagnosticService.SetCommunicationState(false);
                    Owner.DiagnosticService.UpdateBadResponses();

                    Owner.PollReadWriteErrorInterceptor(ex);

                    if (_printError)
                    {
                        var message = string.Format(Resources.Error_MonDeviceBase_PollingFailed, ex.Message);
                        Owner.Log(message, MonLogEventType.Error);
                        _printError = false;
                    }

                    var meaning = MonValueStatus.Bad;

                    // An obtainer exception brings its own status meaning; any other exception
                    // marks the obtainer's tags Bad.
                    if (ex is MonObtainerException exception)
                    {
                        meaning = exception.Status.Meaning;
                    }

                    var keepLast = MonMosUtils.TranslateToKeepValue(CyclePrototype, (MonRuntimeValueStatus) meaning);

                    obtainer.ChangeStates((MonRuntimeValueStatus) meaning, ex, MonUpdateStatusLevel.RespectPolling, keepLast);
                }
                finally
                {
                    // KeepPolling example with obtainers A and B: a null Current advances to A; A
                    // stays current while busy, then moves to B; after B, an empty position
                    // rewinds and sets Completed, which ends the pass.
                    if (pollingMode == MonPollingMode.KeepPolling)
                    {
                        if (obtainer == null)
                        {
                            if (_enumerator.MoveNext())
                            {
                                _pollingStage = MonPollingStage.DoNext;
                            }
                            else
                            {
                                _enumerator.Reset();
                                _pollingStage = MonPollingStage.Completed;
                            }
                        }
                        else if (obtainer.IsBusy)
                        {
                            _pollingStage = MonPollingStage.DoNext;
                        }
                        else
                        {
                            _enumerator.MoveNext();
                            _pollingStage = MonPollingStage.DoNext;
                        }
                    }
                    else if (pollingMode == MonPollingMode.OnDemand)
                    {
                        // OnDemand looks for an obtainer that stays busy after its poll, which
                        // gives Completed. Idle obtainers are skipped, and reaching the end twice
                        // without one gives Failed. Any other busy outcome gives Failed too.
                        if (obtainer == null)
                        {
                            if (!_enumerator.MoveNext())
                            {
                                if (enumeratorWasReset)
                                {
                                    _pollingStage = MonPollingStage.Failed;
                                }
                                else
                                {
                                    enumeratorWasReset = true;
                                    _enumerator.Reset();
                                }
                            }
                        }
                        else if (!obtainer.IsBusy)
                        {
                            _enumerator.MoveNext();
                        }
                        else if (polled || error)
                        {
                            _pollingStage = polled ? MonPollingStage.Completed : MonPollingStage.Failed;
                        }
                        else
                        {
                            _pollingStage = MonPollingStage.Failed;
                        }
                    }
                    else
                    {
                        // Any polling mode other than the two above fails the pass.
                        throw new SomethingWentWrongException(
                            $"Unexpected {nameof(pollingMode)} = {pollingMode}" );
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same first-match lookup as attaching, so it finds the obtainer that currently
        /// holds the address at that rate.
        /// </summary>
        public bool TryGetAddressInfo(TBaseAddress address, uint updateRate, 
            out MonObtainerAddressInfo info)
        {
            var obtainer = _obtainerList.FirstOrDefault(i => i.CanBeAttached(address, updateRate));
            
            if (obtainer == null)
            {
                info = null;
                return false;
            }

            return obtainer.TryGetInfo(address, out info);

        }

        /// <summary>
        /// Sets the stage so that the next PollAsync call runs its loop, which OnDemand mode needs.
        /// </summary>
        public void PollNext()
        {
            _pollingStage = MonPollingStage.DoNext;
        }

     
        /// <summary>
        /// Sets the demand-poll property to true and returns the status from that set.
        /// </summary>
        public MonRuntimeValueStatus DemandPoll()
        {
            if (_runDemandPollProperty == null)
            {
                return new MonRuntimeValueStatus(MonMosUtils.NotSupported);
            }

            return _runDemandPollProperty.SetValue(true, out _);
        }

        /// <summary>
        /// Returns a new enumerator, separate from the one PollAsync uses.
        /// </summary>
        public IEnumerator<IMonBaseObtainer> GetEnumerator()
        {
            return _obtainerList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Counts obtainers; TagCount counts attached tags.
        /// </summary>
        public int Count => _obtainerList.Count;

        /// <summary>
        /// Raised per added tag and lowered only when a removal found its obtainer.
        /// </summary>
        public int TagCount
        {
            get;
            private set;
        }

        /// <summary>
        /// False when the list is empty; otherwise true when at least one obtainer reports the
        /// Unsolicited flag for the current prototype.
        /// </summary>
        public bool CanReceiveUnsolicitedValues =>
            _obtainerList.Any(s => s.GetCapabilities(CyclePrototype).HasFlag(MonObtainCapabilities.Unsolicited));

        public MonPollingStage PollingStage => _pollingStage;

        public IEnumerable<IMonBaseObtainer> Obtainers => _obtainerList;
    }
}
