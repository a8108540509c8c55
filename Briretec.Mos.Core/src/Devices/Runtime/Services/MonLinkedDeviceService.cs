/*
 * Manages a device's linked sub-devices through a ready/busy collection that keeps whitelist and
 * draft lists and respects each child's priority. Add, Modify and Remove go straight to the
 * collection, and the cycle hooks drive its processing: BeginCycleCore starts a pass and keeps a
 * finalizer, EndCycle disposes it and picks the next delay, and a cancelled cycle runs the short
 * pass instead. Whitelist changes start or stop each child's execution, while draft changes are
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonLinkedDeviceService : MonCycleService<IMonDevicePrototype>, IMonReleasingService
    {
        #region Ctors

        public MonLinkedDeviceService(IMonRuntimeDevice<IMonDevicePrototype> owner) : base(owner)
        {
            _readyBusyCollection = new MonReadyBusyCollectionImpl(Owner);
        }

        #endregion

        #region MonCycleService<IMonDevicePrototype> overrides

        protected override void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            base.BeginCycleCore(channel);

            // The returned disposable ends the processing pass; it is held until EndCycle disposes
            // it.
            _finalizer = _readyBusyCollection.ProcessItems();
        }

        public override int EndCycle()
        {
            base.EndCycle();

            // EndCycle must follow BeginCycleCore, since it disposes the finalizer stored there
            // and clears the field for the next cycle.
            _finalizer.Dispose();
            _finalizer = null;

            // While items are still in progress, the next cycle is requested after 2000 ms;
            // otherwise InfinityDelay is returned.
            return _readyBusyCollection.InProgress
                ? WAIT_FOR_PROCESS_MILLIS
                : MonDateTimeUtils.InfinityDelay;
        }

        public override void CycleCanceled(MonCauseOfCancellation causeOfCancellation)
        {
            base.CycleCanceled(causeOfCancellation);

            // A cancelled cycle runs the short processing pass instead of the full one.
            _readyBusyCollection.ProcessItemsShort();
        }

        #endregion

        /// <summary>
        /// Handlers are attached directly to the inner collection's whitelist events; this service
        /// keeps no handler list of its own.
        /// </summary>
        public event EventHandler<MonReadyBusyCollectionChangedEventArgs<IMonRuntimeSubDevice>> Changed
        {
            add => _readyBusyCollection.WhitelistChanged += value;
            remove => _readyBusyCollection.WhitelistChanged -= value;
        }

        public event EventHandler<MonItemWhitelistedEventArgs<IMonRuntimeSubDevice>> Whitelisted
        {
            add => _readyBusyCollection.WhitelistItemAction += value;
            remove => _readyBusyCollection.WhitelistItemAction -= value;
        }

        #region IMonReleasingService implementation

        public void Release()
        {
            // The collection is released before the debug message is logged.
            _readyBusyCollection.Release();

            var message = $"{nameof(MonLinkedDeviceService)} was released";
            Owner.Log(message, MonLogEventType.Debug);
        }

        #endregion

        #region IMonLinkedDeviceService implementation

        public void Add(IMonRuntimeSubDevice child, bool isActive, MonChildDevicePriority priority)
        {
            _readyBusyCollection.Add(child, isActive, priority);
        }

        public void Modify(IMonRuntimeSubDevice child, bool isActive, MonChildDevicePriority priority)
        {
            _readyBusyCollection.Modify(child, isActive, priority);
        }

        public void Remove(IMonRuntimeSubDevice child, MonReadyBusyRemoveCause causeOfRemove)
        {
            _readyBusyCollection.Remove(child, causeOfRemove);
        }

        /// <summary>
        /// A null action throws before the collection is touched; activity is passed through
        /// unchanged.
        /// </summary>
        public void Foreach(Action<IMonRuntimeSubDevice> action, bool? activity)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _readyBusyCollection.Foreach(action, activity);
        }

        public async Task ForeachAsync(Func<IMonRuntimeSubDevice, object, CancellationToken, Task> action,
                                       bool? activity,
                                       object state,
                                       CancellationToken cancellationToken)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context.
            await _readyBusyCollection.ForeachAsync(action, activity, state, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Both views pass through the collection's LastDetachedItems and LastModifiedItems.
        /// </summary>
        public IEnumerable<IMonRuntimeSubDevice> DetachedDevices => _readyBusyCollection.LastDetachedItems;

        public IEnumerable<(IMonRuntimeSubDevice Subject, bool IsActive, IComparable Priority)> ModifiedDevices =>
            _readyBusyCollection.LastModifiedItems;

        #endregion

        #region Private type

        /// <summary>
        /// Binds the generic ready/busy collection to sub-devices, logging through the owner and
        /// locking on the device manager's shared lock.
        /// </summary>
        private class MonReadyBusyCollectionImpl : MonReadyBusyCollection<IMonRuntimeSubDevice>
        {
            public MonReadyBusyCollectionImpl(IMonRuntimeObject owner)
            {
                // A null owner throws at construction, so the callbacks never need to check the
                // owner for null before logging.
                _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            protected override void OnWhitelistAction(MonReadyBusyListAction action,
                                                      MonReadyBusyItemInfo<IMonRuntimeSubDevice> item)
            {
                base.OnWhitelistAction(action, item);

                // Whitelist changes drive execution: an active child is started, and an inactive
                // one is stopped with DisabledStatus and kept, not released.
                switch (action)
                {
                    case MonReadyBusyListAction.Added:
                        if (item.IsActive)
                        {
                            MonMosUtils.InitiateExecution(item.Subject, true);
                        }
                        else
                        {
                            MonMosUtils.TerminateExecution(item.Subject,
                                                           true,
                                                           MonMosUtils.DisabledStatus,
                                                           false);
                        }

                        var message = $"Linked device has been attached (id = {item.Subject.GetId()}), IsActive = {item.IsActive}";
                        _owner.Log(message, MonLogEventType.Debug);

                        break;
                    case MonReadyBusyListAction.Updated:
                        if (item.IsActive)
                        {
                            MonMosUtils.InitiateExecution(item.Subject, true);
                        }
                        else
                        {
                            MonMosUtils.TerminateExecution(item.Subject,
                                                           true,
                                                           MonMosUtils.DisabledStatus,
                                                           false);
                        }

                        _owner.Log($"Linked device has been updated, IsActive = {item.IsActive}", MonLogEventType.Debug);
                        break;
                    case MonReadyBusyListAction.Removed:
                        // Removal always stops the child with InitialStatus and releases it only
                        // when the cause is Kill; any other cause keeps it.
                        bool release = item.CauseOfRemove == MonReadyBusyRemoveCause.Kill;

                        MonMosUtils.TerminateExecution(item.Subject,
                                                       true,
                                                       MonMosUtils.InitialStatus,
                                                       release);

                        _owner.Log($"Linked device has been detached (id = {item.Subject.GetId()}, release = {release})",
                                   MonLogEventType.Debug);
                        break;
                }
            }

            protected override void OnDraftListAction(MonReadyBusyListAction action,
                                                      MonReadyBusyItemInfo<IMonRuntimeSubDevice> item)
            {
                base.OnDraftListAction(action, item);

                // Draft-list changes are only logged; execution is not touched here.
                switch (action)
                {
                    case MonReadyBusyListAction.Added:
                        _owner.Log($"State ({item.Subject.GetId()}) has been added, IsActive = {item.IsActive}", MonLogEventType.Debug);
                        break;
                    case MonReadyBusyListAction.Updated:
                        _owner.Log($"State ({item.Subject.GetId()}) has been modified (IsActive = {item.IsActive}, Priority = {item.Priority})",
                                   MonLogEventType.Debug);
                        break;
                    case MonReadyBusyListAction.Removed:
                        _owner.Log($"State ({item.Subject.GetId()}) has been removed", MonLogEventType.Debug);
                        break;
                }
            }

            /// <summary>
            /// Priority ordering is on, so the MonChildDevicePriority values passed to Add and
            /// Modify decide the order among children.
            /// </summary>
            protected override bool RespectPriority => true;

            /// <summary>
            /// Every instance shares MonRuntimeDeviceManager.Lock, so collection work is serialised
            /// with any other code holding that lock.
            /// </summary>
            protected override object ReadyBusyLock => MonRuntimeDeviceManager.Lock;

            private readonly IMonRuntimeObject _owner;
        }

        #endregion

        #region Private Fields

        private readonly MonReadyBusyCollectionImpl _readyBusyCollection;

        /// <summary>
        /// 2 * 1000 = 2000 ms, the delay EndCycle returns while work is in progress.
        /// </summary>
        public const int WAIT_FOR_PROCESS_MILLIS = 2 * 1000;

        private IDisposable _finalizer;

        #endregion
    }
}
