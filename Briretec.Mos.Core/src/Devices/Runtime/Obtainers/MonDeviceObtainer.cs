/*
 * Keeps the addresses and tags attached to one runtime device, arranges them into sorted polling
 * groups, polls those groups one per call, and pushes the resulting values into the tags.
 * Initialize creates the address collection, plus an empty group list when the device can poll.
 * Attach and Detach update both the addresses and the groups, and raise the build signal when no
 * existing group can absorb the change. Inspect lets derived code raise the build or validate
 * signals, and ApplyChanges acts on them later by revalidating and regenerating groups. Start
 * rewinds the shared group enumerator, each PollAsync then advances it by one group, and the call
 * after the last group ends the round and records its total duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using static MoreLinq.Extensions.ForEachExtension;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public abstract class MonDeviceObtainer<TDriver, TDevice, TBaseAddress, TRuntimeDevice, TGroupKey, TGroup, TGroupOptions>
        : IMonAddressObtainer<TBaseAddress>, IMonBaseObtainer, IMonEdgeComparable
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TRuntimeDevice : IMonRuntimeDeviceBase
        where TGroup : IMonPollingGroup<TDriver, TDevice, TBaseAddress, TGroupOptions, TGroupKey>, IMonPollingGroupBase
        where TGroupOptions : MonPollingGroupOptions<TBaseAddress>
    {
        /// <summary>
        /// Milliseconds spent polling groups in the current round, summed per group in
        /// PoolCoreAsync. At the end of the round it is merged into the diagnostic maximum and
        /// zeroed. For example, groups taking 20, 35 and 15 ms give 70, which replaces a stored
        /// maximum of 60.
        /// </summary>
        private long _durationTotal;
        /// <summary>
        /// Uptime in milliseconds when the current round was started by Start. IsReady measures
        /// UpdateRate from here, and Restore zeroes it.
        /// </summary>
        private long _lastPollingTimestamp;
        /// <summary>
        /// Capabilities the current groups were built for, compared in ApplyChanges to detect a
        /// change. It stays null when Initialize finds no Poll capability, so the first
        /// ApplyChanges always sees a difference and builds.
        /// </summary>
        private MonObtainCapabilities? _capabilities;
        /// <summary>
        /// Cursor over _pollingGroups that makes each PollAsync handle exactly one group. It is
        /// recreated whenever the group list is replaced or shrinks, because an enumerator over a
        /// changed list cannot be reused.
        /// </summary>
        private IEnumerator<TGroup> _enumerator;

        /// <summary>
        /// Address records sorted by Comparer and keyed by their typed address. Because it is
        /// created in Initialize, Initialize must run before Attach, Detach or any lookup.
        /// </summary>
        private MonSortedKeyedCollection<TBaseAddress, MonObtainerAddressInfo> _addresses;
        /// <summary>
        /// Null means the device cannot poll, which is exactly what CanBePolled reports.
        /// </summary>
        private MonPredefinedSortedList<TGroupKey, TGroup> _pollingGroups;
        
        public event EventHandler PollCompleted;
        public event EventHandler<MonValueSetUpdatedEventArgs> ValueSetUpdated;

        /// <summary>
        /// Set by Attach or Detach when the groups could not absorb a change, by InspectCore, or by
        /// a change in capabilities. ApplyChanges consumes it by assigning a fresh instance instead
        /// of clearing the old one.
        /// </summary>
        private MonImmutableTrue _buildSignal = new MonImmutableTrue();
        /// <summary>
        /// Only InspectCore can raise this signal, and ApplyChanges then revalidates every address.
        /// </summary>
        private MonImmutableTrue _validateSignal = new MonImmutableTrue();

        /// <summary>
        /// An updateRate of 0 keeps IsReady false and lowers UpdateStatusMinimalLevel to
        /// IgnorePolling.
        /// </summary>
        protected MonDeviceObtainer(uint updateRate, TRuntimeDevice owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            Owner = owner;
            UpdateRate = updateRate;
        }

        /// <summary>
        /// Derived code decides acceptance through the signal. CanBeAttached passes a fresh signal
        /// for each query and returns its value after this call.
        /// </summary>
        protected abstract void CanBeAttachedCore(TBaseAddress address, MonImmutableTrue signal);

        /// <summary>
        /// Takes the first group, in key order, that accepts the address. When no group accepts it,
        /// HasChanges is turned on so Attach raises the build signal and the next ApplyChanges
        /// regenerates the groups.
        /// </summary>
        private void AttachToGroup(MonObtainerAttach<TBaseAddress> info)
        {
            // find suitable group for address
            var group = (TGroup) _pollingGroups.FirstOrDefault(x => x.CanBeAttached(info.Address));
            if (group != null)
            {
                // attach address to group
                group.AttachAddress(info);
            }
            else
            {
                info.HasChanges.TurnOn();
            }
        }

        /// <summary>
        /// Allow implementation place logic after <see cref="Attach"/> call
        /// </summary>
        /// <param name="info">The info details</param>
        protected virtual void AfterAttachInterceptor(MonObtainerAttach<TBaseAddress> info)
        {

        }

        /// <inheritdoc />
        public void Attach(IMonDataAddressPrototype address, IMonSomeTag tag)
        {
            TBaseAddress typedAddress;
            if (address is TBaseAddress ba)
            {
                typedAddress = ba;
            }
            else
            {
                throw new ArgumentException(nameof(address));
            }

            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            // A new record is created here but added to _addresses only after the group attach, so
            // the group receives the record before the collection holds it.
            var isFirst = false;
            if (!_addresses.TryGetValue(typedAddress, out var addressInfo))
            {
                isFirst = true;
                addressInfo = new MonObtainerAddressInfo(address, new[] {tag}, UpdateRate);
            }

            var info = new MonObtainerAttach<TBaseAddress>(typedAddress, tag, addressInfo, isFirst);
            // Groups exist only for pollable devices. Otherwise the address is only recorded.
            if (CanBePolled)
            {
                AttachToGroup(info);
            }

            if (isFirst)
            {
                // set initial state of address
                _addresses.Add(addressInfo);

                // The validation service is optional, and without one every address counts as
                // valid.
                var validationService = Owner.GetService<IMonAddressValidationService<TBaseAddress>>();
                addressInfo.IsValid = validationService?.IsValid(typedAddress, out _) ?? true;
            }
            else
            {
                // address info exists, just attach tag to it
                addressInfo.Tags.Add(tag);
            }

            // allow descendants to perform logic after attaching
            AfterAttachInterceptor(info);

            // if address is invalid, tag should transit to disabled state
            if (!addressInfo.IsValid)
            {
                // An invalid address moves the new tag straight to the disabled status, with no
                // error and without keeping a last value.
                var value = MonRawValueState.Fallback(address.DataType, MonMosUtils.DisabledStatus, DateTime.UtcNow, null, false);
                var args = new MonTagValueChangedArgs(address, addressInfo.AddressHash, new[] { value }, MonSourceValuesOrder.Unspecified);
                tag.UpdateState(Owner, args, null);
            }

            // Counts attachments rather than distinct addresses, so two tags on one address add
            // two.
            TagsCount++;
            // The flag may come from AttachToGroup finding no group or from
            // AfterAttachInterceptor.
            if (info.HasChanges.Value)
            {
                _buildSignal.TurnOn();
            }
        }

        /// <summary>
        /// Derived code turns on whichever signal the device's current settings require. Nothing is
        /// rebuilt here; the effect happens in ApplyChanges.
        /// </summary>
        protected abstract void InspectCore(TDevice device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal);

        /// <summary>
        /// Called only from BuildCore when the device has the Poll capability. The result is sorted
        /// by GroupComparer on each group's Key.
        /// </summary>
        protected abstract IEnumerable<TGroup> GeneratePollingGroups(CancellationToken cancellationToken);

        /// <summary>
        /// Finds the group that currently holds the address. A group left empty is removed and
        /// disposed, and the enumerator is recreated, so a round in progress restarts from the
        /// first remaining group.
        /// </summary>
        private void DetachFromGroup(MonObtainerDetach<TBaseAddress> info)
        {
            var group = _pollingGroups.FirstOrDefault(x => x.TryGetInfo(info.Address, out _));
            if (group != null)
            {
                group.DetachAddress(info);
                if (group.IsEmpty)
                {
                    _pollingGroups.Remove(group);
                    group.SilentDispose();

                    // Reset enumerator
                    _enumerator?.Dispose();
                    _enumerator = _pollingGroups.GetEnumerator();
                }
            }
            else
            {
                // No group held the address, so the groups are considered stale and a rebuild is
                // requested.
                info.HasChanges.TurnOn();
            }
        }

        /// <summary>
        /// Allow implementation place logic after <see cref="Detach"/> call
        /// </summary>
        /// <param name="info">The info details</param>
        protected virtual void AfterDetachInterceptor(MonObtainerDetach<TBaseAddress> info)
        {

        }

        /// <inheritdoc />
        public void Detach(IMonDataAddressPrototype address, IMonSomeTag tag)
        {
            TBaseAddress typedAddress;
            if (address is TBaseAddress ba)
            {
                typedAddress = ba;
            }
            else
            {
                throw new ArgumentException(nameof(address));
            }

            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            _addresses.TryGetValue(typedAddress, out var addressInfo);
            // Computed before the tag is removed: true when this tag is the last one on the
            // address, so the group and the collection drop the whole address.
            var removeAcAddress = addressInfo.Tags.Count == 1;

            var info = new MonObtainerDetach<TBaseAddress>(typedAddress, tag, addressInfo, removeAcAddress);
            if (CanBePolled)
            {
                DetachFromGroup(info);
            }

            // TagsCount drops only when the tag was really attached, which keeps it equal to the
            // number of successful attachments.
            if (addressInfo.Tags.Remove(tag))
            {
                TagsCount--;
            }

            if (removeAcAddress)
            {
                _addresses.Remove(typedAddress);
            }

            // allow descendants to perform logic after detaching
            AfterDetachInterceptor(info);

            if (info.HasChanges.Value)
            {
                _buildSignal.TurnOn();
            }
        }

        /// <inheritdoc />
        public bool CanBeAttached(IMonDataAddressPrototype address, uint updateRate)
        {
            TBaseAddress typedAddress;
            if (address is TBaseAddress ba)
            {
                typedAddress = ba;
            }
            else
            {
                return false;
            }

            if (RespectInterval)
            {
                // respect interval: are polling rates the same?
                if (UpdateRate != updateRate)
                {
                    return false;
                }

                var signal = new MonImmutableTrue();
                CanBeAttachedCore(typedAddress, signal);
                return signal.Value;
            }
            else
            {
                var signal = new MonImmutableTrue();
                CanBeAttachedCore(typedAddress, signal);
                return signal.Value;
            }
        }

        /// <inheritdoc />
        public bool TryGetInfo(IMonDataAddressPrototype address, out MonObtainerAddressInfo info)
        {
            TBaseAddress typedAddress;
            if (address is TBaseAddress ba)
            {
                typedAddress = ba;
            }
            else
            {
                info = null;
                return false;
            }

            return _addresses.TryGetValue(typedAddress, out info);
        }

        /// <summary>
        /// Exposes only valid addresses, in Comparer order. ChangeStates uses this view, so
        /// disabled addresses keep their disabled state.
        /// </summary>
        public IEnumerable<(TBaseAddress Address, MonObtainerAddressInfo Info)> Addresses =>
            _addresses
                .AsDictionaryView()
                .Where(p => p.Value.IsValid)
                .Select(p => (p.Key, p.Value));

        /// <inheritdoc />
        public void Inspect(IMonDevicePrototype device)
        {
            TDevice prototype;
            if (device is TDevice casted)
            {
                prototype = casted;
            }
            else
            {
                throw new ArgumentException(nameof(device));
            }

            InspectCore(prototype, _buildSignal, _validateSignal);
        }

        /// <summary>
        /// Group instances come from GetGroupInstance and are initialized with the options before
        /// they are returned.
        /// </summary>
        protected TGroup CreateGroup(TGroupOptions options)
        {
            var group = GetGroupInstance();
            group.Initialize(options);
            return group;
        }

        /// <summary>
        /// Old groups and the old enumerator are disposed before new ones are made. Without the
        /// Poll capability the list becomes null, which turns CanBePolled off. IsBusy is cleared in
        /// both branches, so any round in progress is abandoned.
        /// </summary>
        protected void BuildCore(TDevice device, CancellationToken cancellationToken)
        {
            _enumerator?.Dispose();
            _pollingGroups?.DisposeItems();

            var capabilities = GetObtainCapabilities(device);
            if (capabilities.HasFlag(MonObtainCapabilities.Poll))
            {
                var pollingGroups = GeneratePollingGroups(cancellationToken);
                _pollingGroups = new MonPredefinedSortedList<TGroupKey, TGroup>(x => x.Key, GroupComparer, pollingGroups);

                _enumerator = _pollingGroups.GetEnumerator();

                IsBusy = false;
            }
            else
            {
                _pollingGroups = null;
                _enumerator = null;

                IsBusy = false;
            }
        }

        /// <inheritdoc />
        public void ApplyChanges(IMonDevicePrototype device, CancellationToken cancellationToken)
        {
            TDevice prototype;
            if (device is TDevice casted)
            {
                prototype = casted;
            }
            else
            {
                throw new ArgumentException(nameof(device));
            }

            // step 1: validate address
            if (_validateSignal.Value)
            {
                ValidateAddresses();
                // The signal is replaced rather than reset, like the build signal.
                _validateSignal = new MonImmutableTrue();
            }

            // step 2: determine of capabilities changes
            var newCapabilities = GetObtainCapabilities(prototype);
            // A null stored value never equals the new one, so an obtainer that has not yet
            // recorded capabilities builds on its first call.
            if (_capabilities != newCapabilities)
            {
                _buildSignal.TurnOn();
            }

            // step 3: build if needed
            if (_buildSignal.Value)
            {
                BuildCore(prototype, cancellationToken);

                // The signal and capabilities are updated only after BuildCore returns. If the
                // build throws, the signal stays on and the next call tries again.
                _buildSignal = new MonImmutableTrue();
                _capabilities = newCapabilities;
            }
        }

        public virtual void Restore(MonRuntimeValueStatus causeOfRestore)
        {
            // Zeroing the timestamp moves the base of IsReady's interval check to uptime zero.
            // Every group is restored with the same cause.
            _lastPollingTimestamp = 0;
            IsBusy = false;
            _pollingGroups?.ForEach(x => x.Restore(causeOfRestore));
        }

        public virtual void Initialize(IMonDevicePrototype device)
        {
            TDevice prototype;
            if (device is TDevice casted)
            {
                prototype = casted;
            }
            else
            {
                throw new ArgumentException(nameof(device));
            }

            // The cast in the key selector holds because Attach admits only TBaseAddress
            // addresses.
            _addresses = new MonSortedKeyedCollection<TBaseAddress, MonObtainerAddressInfo>(x => (TBaseAddress)x.Address, Comparer);

            var capabilities = GetObtainCapabilities(prototype);
            if (capabilities.HasFlag(MonObtainCapabilities.Poll))
            {
                // Groups start empty. Real groups appear after the first Attach finds none, raises
                // the build signal and ApplyChanges builds them.
                _pollingGroups = new MonPredefinedSortedList<TGroupKey, TGroup>(x => x.Key, GroupComparer);
                _enumerator = _pollingGroups.GetEnumerator();
                _capabilities = capabilities;
            }
        }

        public bool HasChanges => _buildSignal.Value;

        /// <summary>
        /// Begins a round. The enumerator is rewound to before the first group, IsBusy is set until
        /// the round ends, and the start time becomes the base for IsReady. Nothing happens when
        /// the device cannot poll.
        /// </summary>
        public void Start(IMonDeviceDriver driver, CancellationToken cancellationToken)
        {
            if (CanBePolled)
            {
                _enumerator?.Reset();

                IsBusy = true;
                _lastPollingTimestamp = MonDateTimeUtils.UptimeMilliseconds;
            }
        }

        /// <summary>
        /// Polls at most one group per call. Once the enumerator is exhausted, or null, the call
        /// ends the round: it clears IsBusy and folds the round's total into the diagnostic
        /// maximum. The enumerator is not rewound here; Start does that.
        /// </summary>
        protected async Task PoolCoreAsync(TDevice device, TDriver driver, IList<MonAddressValueSetCollection> data, CancellationToken cancellationToken)
        {
            // iterate until polling groups is over
            if (_enumerator?.MoveNext() != true)
            {
                IsBusy = false;

                // update max polling duration statistics
                var maxPollingDuration = Owner.DiagnosticService.MaxPollingDurationRSP.Value;

                Owner.DiagnosticService.MaxPollingDurationRSP.Value = Math.Max(maxPollingDuration, _durationTotal);
                _durationTotal = 0;

                return;
            }

            var sw = System.Diagnostics.Stopwatch.StartNew();

            var group = _enumerator.Current;
            // A null entry rewinds the cursor and produces no data for this call.
            if (group == null)
            {
                _enumerator.Reset();
                return;
            }

            var @params = new MonPollOptions<TDevice, TDriver>(device, driver, cancellationToken);
            var result = await group.PollAsync(@params).ConfigureAwait(false);
            // A group may return null when it has nothing to report, and such results are skipped.
            if (result != null)
            {
                data.Add(result);
            }

            sw.Stop();
            // Only completed group polls are timed. The call that ends the round adds nothing.
            _durationTotal += sw.ElapsedMilliseconds;
        }

        /// <inheritdoc />
        public async Task<bool> PollAsync(IMonDevicePrototype device, IMonDeviceDriver driver, CancellationToken cancellationToken)
        {
            TDevice prototype;
            if (device is TDevice typedDevice)
            {
                prototype = typedDevice;
            }
            else
            {
                throw new ArgumentException(nameof(device));
            }

            TDriver driverCore;
            if (driver is TDriver typedDriver)
            {
                driverCore = typedDriver;
            }
            else
            {
                throw new ArgumentException(nameof(driver));
            }

            var data = new List<MonAddressValueSetCollection>();

            await PoolCoreAsync(prototype, driverCore, data, cancellationToken).ConfigureAwait(false);

            PollCompleted?.Invoke(this, EventArgs.Empty);

            return UpdateValues(prototype, data);
        }

        /// <summary>
        /// Polls every group in order within one call, with IsRefresh set. It ignores the round
        /// enumerator, IsBusy and the timing statistics. The argument types are checked only when
        /// the device can poll.
        /// </summary>
        protected async Task RefreshCoreAsync(IMonDevicePrototype device, IMonDeviceDriver driver, IList<MonAddressValueSetCollection> data, CancellationToken cancellationToken)
        {
            if (CanBePolled)
            {
                TDevice prototype;
                if (device is TDevice typedDevice)
                {
                    prototype = typedDevice;
                }
                else
                {
                    throw new ArgumentException(nameof(device));
                }

                TDriver driverCore;
                if (driver is TDriver typedDriver)
                {
                    driverCore = typedDriver;
                }
                else
                {
                    throw new ArgumentException(nameof(driver));
                }

                var @params = new MonPollOptions<TDevice, TDriver>(prototype, driverCore, cancellationToken)
                {
                    IsRefresh = true
                };

                foreach (var group in _pollingGroups)
                {
                    var result = await group.PollAsync(@params).ConfigureAwait(false);
                    if (result != null)
                    {
                        data.Add(result);
                    }
                }
            }
        }

        protected abstract void GetUnsolicitedValues(TDriver driver, TDevice device, IList<MonAddressValueSetCollection> data);

        /// <inheritdoc />
        public async Task RefreshAsync(IMonDevicePrototype device, IMonDeviceDriver driver, CancellationToken cancellationToken)
        {
            var data = new List<MonAddressValueSetCollection>();

            await RefreshCoreAsync(device, driver, data, cancellationToken).ConfigureAwait(false);

            if (data.Count > 0)
            {
                UpdateValues((TDevice) device, data);
                Owner.DiagnosticService.SetCommunicationState(true);
            }
        }

        /// <inheritdoc />
        public IEnumerable<IMonPollingGroupBase> GetPollingGroups()
        {
            return _pollingGroups?.Cast<IMonPollingGroupBase>().ToArray();
        }

        protected abstract IComparer<TBaseAddress> Comparer { get; }
        protected abstract MonSourceValuesOrder GetOriginValuesOrder(TDevice prototype);

        protected virtual bool RespectInterval => true;

        protected abstract IComparer<TGroupKey> GroupComparer { get; }

        public abstract int Order { get; }

        public bool IsBusy { get; private set; }

        /// <summary>
        /// Requires polling groups and a nonzero rate, and checks through MonDateTimeUtils.IsTimeTo
        /// whether UpdateRate has elapsed since the last Start.
        /// </summary>
        public bool IsReady => CanBePolled && UpdateRate != 0 && MonDateTimeUtils.IsTimeTo(_lastPollingTimestamp, UpdateRate, true);

        public uint UpdateRate { get; }

        /// <summary>
        /// Counts every address, including invalid ones.
        /// </summary>
        public bool IsEmpty => _addresses.Count == 0;

        public MonPredefinedSortedList<TGroupKey, TGroup> PollingGroups => _pollingGroups;

        protected abstract MonObtainCapabilities GetObtainCapabilities(TDevice device);

        protected abstract TGroup GetGroupInstance();

        /// <summary>
        /// Unlike GetPollingGroups, this is a lazy cast over the live list, not a snapshot.
        /// </summary>
        IEnumerable<IMonPollingGroupBase> IMonBaseObtainer.PollingGroups => _pollingGroups?.Cast<IMonPollingGroupBase>();

        /// <inheritdoc />
        public void CheckUnsolicitedMessages(IMonDeviceDriver driver, IMonDevicePrototype device)
        {
            TDevice td;
            if (device is TDevice typedProto)
            {
                td = typedProto;
            }
            else
            {
                throw new ArgumentException(nameof(device));
            }

            TDriver dd;
            if (driver is TDriver typedDriver)
            {
                dd = typedDriver;
            }
            else
            {
                throw new ArgumentException(nameof(driver));
            }

            var capabilities = GetObtainCapabilities(td);
            if (!capabilities.HasFlag(MonObtainCapabilities.Unsolicited))
            {
                return;
            }

            List<MonAddressValueSetCollection> data = new List<MonAddressValueSetCollection>();
            GetUnsolicitedValues(dd, td, data);
            UpdateValues(td, data);

            Owner.DiagnosticService.SetCommunicationState(true);
        }

        /// <summary>
        /// The default produces no values, so CheckAsyncOperations then updates nothing.
        /// </summary>
        protected virtual void CheckAsyncOperationsCore(IList<MonAwaitExecutionItem> readyList, IList<MonAddressValueSetCollection> data)
        {

        }

        /// <inheritdoc />
        public void CheckAsyncOperations(IMonDevicePrototype prototype, IList<MonAwaitExecutionItem> readyList)
        {
            var data = new List<MonAddressValueSetCollection>();

            CheckAsyncOperationsCore(readyList, data);

            UpdateValues((TDevice) prototype, data);
        }
        
        /// <summary>
        /// Re-evaluates every address, but notifies tags only on a change: valid to invalid sends
        /// the disabled status, and invalid to valid sends the initial status. Each tag update is
        /// chained after the previous one, so they queue in order.
        /// </summary>
        private void ValidateAddresses()
        {
            var validationService = Owner.GetService<IMonAddressValidationService<TBaseAddress>>();

            foreach (var (address, info) in _addresses.AsDictionaryView())
            {
                var wasValid = info.IsValid;
                info.IsValid = validationService?.IsValid(address, out _) ?? true;

                // cancel all tags and update state
                if (wasValid != info.IsValid)
                {
                    var status = info.IsValid ? MonMosUtils.InitialStatus : MonMosUtils.DisabledStatus;
                    MonTagValueChangedQueuedTask previousTagTask = null;

                    var value = MonRawValueState.Fallback(address.DataType, status, DateTime.UtcNow, null, false);
                    var args = new MonTagValueChangedArgs(address, info.AddressHash, new[] { value }, MonSourceValuesOrder.Unspecified);

                    foreach (var tag in info.Tags)
                    {
                        previousTagTask = tag.UpdateState(Owner, args, previousTagTask);
                    }
                }
            }
        }
        
        /// <summary>
        /// Flattens all collections into value sets, and each set updates its tags after the
        /// previous set's task. Every ValueSetUpdated handler receives the task to wait on. The
        /// result is true if at least one set was present, so an empty or null input returns false.
        /// </summary>
        private bool UpdateValues(TDevice prototype, IEnumerable<MonAddressValueSetCollection> items)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            var hasAnything = false;
            MonTagValueChangedQueuedTask previousTagTask = null;

            if (items != null)
            {
                foreach (var vs in items.SelectMany(dsc => dsc))
                {
                    hasAnything = true;
                    var order = GetOriginValuesOrder(prototype);
                    previousTagTask = vs.UpdateValues(Owner, order, previousTagTask);
                    ValueSetUpdated?.Invoke(this, new MonValueSetUpdatedEventArgs(vs, previousTagTask));
                }
            }

            return hasAnything;
        }

        /// <summary>
        /// Binary-searches the address collection with keys produced by extract, keeping only valid
        /// records. The extracted keys must follow Comparer's ordering, or the search can miss
        /// matches.
        /// </summary>
        protected MonSubsetView<MonObtainerAddressInfo> BinarySearchAddressView<T>(T value, Comparer<T> comparer, Func<TBaseAddress, T> extract)
        {
            return _addresses.BinarySearchSubsetView(value, comparer, x => extract((TBaseAddress)x.Address), x => x.IsValid);
        }

        /// <inheritdoc />
        public MonObtainCapabilities GetCapabilities(IMonDevicePrototype device)
        {
            TDevice prototype;
            if (device is TDevice casted)
            {
                prototype = casted;
            }
            else
            {
                throw new ArgumentException("Bad device argument");
            }

            return GetObtainCapabilities(prototype);
        }

        public void ChangeStates(MonRuntimeValueStatus newStatus, Exception error, MonUpdateStatusLevel level, bool keepLastValue)
        {
            // Updates below the minimal level are ignored. That level is RespectPolling when
            // UpdateRate is above zero and IgnorePolling otherwise.
            if (level < UpdateStatusMinimalLevel)
            {
                return;
            }

            // One timestamp is shared by all tags in this update. Only valid addresses are
            // touched, because Addresses filters out invalid ones.
            var timestamp = DateTime.UtcNow;
            MonTagValueChangedQueuedTask previousTagTask = null;

            foreach (var (address, info) in Addresses)
            {
                var value = MonRawValueState.Fallback(address.DataType, newStatus, timestamp, error, keepLastValue);
                var args = new MonTagValueChangedArgs(address, info.AddressHash, new[] { value }, MonSourceValuesOrder.Unspecified);

                foreach (var tag in info.Tags)
                {
                    previousTagTask = tag.UpdateState(Owner, args, previousTagTask);
                }
            }
        }

        public bool CanBePolled => _pollingGroups != null;

        public int TagsCount { get; private set; }

        protected virtual MonUpdateStatusLevel UpdateStatusMinimalLevel => UpdateRate > 0 ? MonUpdateStatusLevel.RespectPolling : MonUpdateStatusLevel.IgnorePolling;

        public IMonRuntimeDeviceBase Owner { get; }

        /// <summary>
        /// Unlike Addresses, this includes invalid addresses.
        /// </summary>
        public IEnumerable<IMonDataAddressPrototype> GetAddresses()
        {
            return _addresses.Select(x => x.Address);
        }
    }
}
