/*
 * Keeps one OPC UA subscription per device in step with the device settings and its registered
 * addresses, and feeds its monitored item values to the driver. The address interceptors add or
 * remove monitored items as tags come and go and raise a flag so the next special action pushes
 * the change to the server. SpecialActionAsync is the periodic entry point: it first deletes
 * subscriptions of linked devices that were detached, then creates, recreates, modifies or deletes
 * this device's subscription depending on the update mode and session state. Server errors other
 * than channel errors are logged with throttling and, for some status codes, drop the subscription
 * so a later call rebuilds it.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;

using MoreLinq.Extensions;

using Opc.Ua;
using Opc.Ua.Client;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MonSubscription = Opc.Ua.Client.Subscription;

using static Opc.Ua.DataChangeTrigger;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services
{
    public class MonOpcUaObtainService<TDevice> :
        MonObtainService<MonOpcUaClientDriver, TDevice, Controllers.MonOpcUaClientObtainer<TDevice>, IMonOpcUaClientDataAddressPrototype>,
        IMonOpcUaObtainService, IMonSpecialActionProducer where TDevice : IMonOpcUaClientDevicePrototype
    {
        /// <summary>
        /// Set when subscription-level settings changed but have not yet been sent with
        /// ModifyAsync; replacing it with a new instance is how the code clears it, and TurnOn
        /// raises it again.
        /// </summary>
        private MonImmutableTrue _savedSettingsModified = new MonImmutableTrue();
        /// <summary>
        /// Set when monitored items were added, removed or reconfigured and ApplyChangesAsync
        /// should run on the next pass; cleared at the start of every cycle and on restore.
        /// </summary>
        private MonImmutableTrue _itemsModifiedRightNow = new MonImmutableTrue();
        /// <summary>
        /// Timestamp for IsTimeToEx that limits how often a failed create or pending changes are
        /// retried, using the ReapplyingChanges interval.
        /// </summary>
        private long _retryTime;
        /// <summary>
        /// Timestamp for IsTimeToEx that limits subscription error warnings to one per 10 000 ms.
        /// </summary>
        private long _logErrorTime;
        private MonSubscription _subscription;

        public event EventHandler SubscriptionModified;
        public event EventHandler MonitoredItemsModified;
        public event EventHandler SubscriptionCreated;
        public event EventHandler SubscriptionDisposed;

        public MonOpcUaObtainService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner) { }

        protected override void AfterAddAddressInterceptor(IMonBaseObtainer obtainer, IMonOpcUaClientDataAddressPrototype address, uint newUpdateRate, IMonSomeTag tag)
        {
            base.AfterAddAddressInterceptor(obtainer, address, newUpdateRate, tag);
            // Only the first tag on an address creates a monitored item (Tags.Count becomes 1 on
            // that add); later tags on the same address share it. With no subscription yet,
            // nothing is done here because CreateSubscriptionAsync builds items for all addresses.
            if (_subscription == null || newUpdateRate <= 0 || !obtainer.TryGetInfo(address, out var obtainerInfo)
                || obtainerInfo.Tags.Count != 1) return;
            var item = MonOpcUaClientUtils.CreateMonitoredItemBy(CyclePrototype, address, obtainerInfo);
            // The item is stored as the address handle so the remove interceptor can find it
            // again.
            obtainerInfo.Handle = item;
            _subscription.AddItem(item);
            // The item is only queued locally; ProcessSubscription sends it to the server with
            // ApplyChangesAsync.
            _itemsModifiedRightNow.TurnOn();
        }

        protected override void AfterRemoveAddressInterceptor(IMonBaseObtainer obtainer, MonObtainerAddressInfo obtainerInfo, IMonOpcUaClientDataAddressPrototype address, uint oldUpdateRate, IMonSomeTag tag)
        {
            base.AfterRemoveAddressInterceptor(obtainer, obtainerInfo, address, oldUpdateRate, tag);
            // The item is removed only once the last tag on the address is gone (Tags.Count is 0)
            // and a MonitoredItem was stored as the handle.
            if (_subscription == null || oldUpdateRate <= 0 || obtainerInfo.Tags.Count != 0 || !(obtainerInfo.Handle is MonitoredItem item)) return;
            _subscription.RemoveItem(item);
            _itemsModifiedRightNow.TurnOn();
        }

        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            base.RestoreCore(causeOfRestore);
            // Zero timestamps make both throttles fire right away on the next call.
            _retryTime = _logErrorTime = 0;
            // The subscription is dropped locally without a delete request to the server, so the
            // next subscription-mode pass creates a new one.
            _subscription.SilentDispose();
            _subscription = null;
            _savedSettingsModified = new MonImmutableTrue();
            _itemsModifiedRightNow = new MonImmutableTrue();
        }

        protected override void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            // Clears the items-modified flag before the base cycle runs, so only changes made from
            // this point on count as new.
            _itemsModifiedRightNow = new MonImmutableTrue();
            base.BeginCycleCore(channel);
        }

        protected override IMonBaseObtainer CreateObtainer(uint updateRate, IMonOpcUaClientDataAddressPrototype address, TDevice prototype)
        {
            // Each obtainer gets a MonAggregatedCount built from the device's ItemsPerRequest.
            return new Controllers.MonOpcUaClientObtainer<TDevice>(updateRate, new MonAggregatedCount(prototype.ItemsPerRequest), (IMonRuntimeBlockDevice) Owner);
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;

        public async Task SpecialActionAsync(MonSpecialActionParameters @params)
        {
            var cs = Owner.Gcs.GetChannelService<MonOpcUaClientDriver>();
            // Checked before any subscription work so that a driver needing reconnection stops the
            // action before the subscription is touched.
            cs.CurrentDriver().ThrowIfShouldReconnect();
            try
            {
                // Detached and modified linked devices are handled first, so their subscriptions
                // are deleted before this device's subscription is created or modified.
                await ProcessDetachedSubscriptions(@params).ConfigureAwait(false);
                await ProcessSubscription(cs, @params).ConfigureAwait(false);
            }
            catch (ServiceResultException ex)
            {
                // Channel errors are rethrown to the caller; all other service errors are handled
                // here.
                if (MonOpcUaClientUtils.IsChannelError(ex.StatusCode)) throw;
                if (MonDateTimeUtils.IsTimeToEx(ref _logErrorTime, 10000L, true))
                    Owner.Log(
                        string.Format(Devices.Runtime.Properties.Resources.Error_OpcUaClient_An_error_occurred_while_trying_to_create_or_modify_a_subscription,
                            ex.Result.StatusCode), MonLogEventType.Warning);
                // Only these statuses drop the subscription; for any other status it is kept and
                // the next call tries again.
                switch (ex.StatusCode)
                {
                    case StatusCodes.BadTooManySubscriptions:
                        Owner.ObtainService.ChangeStates((MonRuntimeValueStatus)MonValueStatus.BadTooManySubscriptions, ex, MonUpdateStatusLevel.Compulsory);
                        // false skips the server delete, because the server has rejected or lost
                        // the subscription.
                        await DisposeSubscriptionAsync(false, @params.CancellationToken).ConfigureAwait(false);
                        break;
                    case StatusCodes.BadSubscriptionIdInvalid:
                    case StatusCodes.BadNoSubscription:
                        Owner.ObtainService.ChangeStates(new MonRuntimeValueStatus(ex.StatusCode), ex, MonUpdateStatusLevel.Compulsory);
                        await DisposeSubscriptionAsync(false, @params.CancellationToken).ConfigureAwait(false);
                        break;
                }
            }
            catch (ObjectDisposedException)
            {
                // The subscription or its session has already been disposed, so only the local
                // reference is cleaned up and rebuilt later.
                await DisposeSubscriptionAsync(false, @params.CancellationToken).ConfigureAwait(false);
            }
        }

        public async Task DisposeSubscriptionAsync(bool deleteSubscription, CancellationToken cancellationToken)
        {
            // With no subscription there is nothing to delete and the communication state is not
            // changed.
            if (_subscription == null) return;
            try
            {
                // A server delete is tried only when asked and the subscription exists on the
                // server; SubscriptionDisposed is raised only after such a delete succeeds.
                if (deleteSubscription && _subscription.Created)
                {
                    await _subscription.DeleteAsync(true, cancellationToken).ConfigureAwait(false);
                    SubscriptionDisposed?.Invoke(this, EventArgs.Empty);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs even when the delete fails or is skipped, so after this call _subscription
                // is always null and the device reports no communication.
                _subscription.SilentDispose();
                _subscription = null;
                Owner.DiagnosticService.SetCommunicationState(false);
            }
        }

        /// <summary>
        /// Applies one setter to every monitored item of the subscription; does nothing when the
        /// subscription or its item collection is null.
        /// </summary>
        private void UpdateMonitoringItems(MonSubscription subscription, Action<MonitoredItem> action)
        {
            if (subscription?.MonitoredItems == null) return;
            foreach (var monitoredItem in subscription.MonitoredItems)
                action?.Invoke(monitoredItem);
        }

        /// <summary>
        /// Compares each of the five subscription settings with the device values, copies any that
        /// differ and returns true when at least one changed. The new values are only local until
        /// ModifyAsync sends them to the server.
        /// </summary>
        private bool ModifySubscriptionSettings(TDevice prototype)
        {
            var modified = false;
            if (prototype.PublishingInterval != _subscription.PublishingInterval)
            {
                _subscription.PublishingInterval = prototype.PublishingInterval;
                modified = true;
            }
            if (prototype.MaxNotificationsPerPublish != _subscription.MaxNotificationsPerPublish)
            {
                _subscription.MaxNotificationsPerPublish = (uint)prototype.MaxNotificationsPerPublish;
                modified = true;
            }
            if (prototype.KeepAliveCount != _subscription.KeepAliveCount)
            {
                _subscription.KeepAliveCount = (uint)prototype.KeepAliveCount;
                modified = true;
            }
            if (prototype.SubscriptionPriority != _subscription.Priority)
            {
                _subscription.Priority = prototype.SubscriptionPriority;
                modified = true;
            }
            if (prototype.LifetimeCount != _subscription.LifetimeCount)
            {
                _subscription.LifetimeCount = (uint)prototype.LifetimeCount;
                modified = true;
            }

            return modified;
        }

        private bool ModifyMonitoredItemsSettings(TDevice proto)
        {
            var modified = false;
            // Only the first item is compared, because every change below is applied to all items
            // together. So if the first item matches, the others are taken to match as well.
            if (_subscription.MonitoredItems != null && _subscription.MonitoredItems.Any())
            {
                var item = _subscription.MonitoredItems.First();
                if (proto.SampleInterval != item.SamplingInterval)
                {
                    UpdateMonitoringItems(_subscription, m => m.SamplingInterval = proto.SampleInterval);
                    modified = true;
                }
                if (proto.QueueSize != item.QueueSize)
                {
                    UpdateMonitoringItems(_subscription, m => m.QueueSize = (uint)proto.QueueSize);
                    modified = true;
                }
                if (proto.DiscardOldest != item.DiscardOldest)
                {
                    UpdateMonitoringItems(_subscription, m => m.DiscardOldest = proto.DiscardOldest);
                    modified = true;
                }
                var changeTrigger = MonOpcUaClientUtils.ConvertToDataChangeTrigger(proto.DataChangeTrigger);
                var deadbandType = MonOpcUaClientUtils.ConvertToDeadbandType(proto.DeadbandType);
                // The filter is replaced only when the first item already has a DataChangeFilter.
                // Deadband values count as equal within 0.0001, so 0.5 against 0.50005 is not a
                // change but 0.5 against 0.6 is.
                if (item.Filter is DataChangeFilter dcFilter)
                    if (dcFilter.DeadbandType != (uint)deadbandType || dcFilter.Trigger != changeTrigger
                        || Math.Abs(dcFilter.DeadbandValue - proto.DeadbandValue) > 0.0001)
                    {
                        UpdateMonitoringItems(_subscription, m => m.Filter = new DataChangeFilter
                        {
                            DeadbandType = (uint)deadbandType,
                            DeadbandValue = proto.DeadbandValue,
                            Trigger = changeTrigger
                        });
                        modified = true;
                    }
            }

            return modified;
        }

        /// <summary>
        /// Sends one value per monitored item straight to the driver, so tags get data before the
        /// first notification arrives, and marks each handle as having that value.
        /// </summary>
        private static void SetInitialValues(MonOpcUaClientDriver driver, IEnumerable<MonitoredItem> itemsToUpdate)
        {
            if (itemsToUpdate == null) return;
            var now = DateTime.UtcNow;
            foreach (var monitoredItem in itemsToUpdate)
            {
                // Items the server has not answered for (no status or client handle 0) are
                // skipped; they keep HasInitialValue false and are picked up after a later
                // ApplyChangesAsync.
                if (monitoredItem.Status == null || monitoredItem.Status.ClientHandle == 0) continue;
                var handle = (MonMonitoringItemHandle)monitoredItem.Handle;
                // The status comes from the item's error when it has one, otherwise Good; a
                // received notification overrides both value and status.
                var statusCode = monitoredItem.Status.Error?.StatusCode ?? StatusCodes.Good;
                var addr = handle.AddressProto;
                object value;
                if (monitoredItem.LastValue is MonitoredItemNotification notification)
                {
                    value = notification.Value.Value;
                    statusCode = notification.Value.StatusCode;
                }
                else
                    value = addr.DataType.GetDefaultValue();

                // Both the source and server timestamps are set to the local time of this call.
                var initialValue = new DataValue(new Variant(value), statusCode, now, now);
                driver.AddUnsolicitedData(new MonOpcUaClientScanBufferItem(now, monitoredItem.ClientHandle, initialValue,
                    monitoredItem.Subscription.Id), int.MaxValue);
                handle.HasInitialValue = true;
            }
        }

        /// <summary>
        /// Replaces any current subscription with a new one built from the device settings and
        /// holding one monitored item for each address of every obtainer with a nonzero update
        /// rate. deleteSubscription decides whether the old subscription is also deleted on the
        /// server.
        /// </summary>
        private async Task CreateSubscriptionAsync(TDevice prototype, MonOpcUaClientDriver driver, bool deleteSubscription, CancellationToken cancellationToken)
        {
            await DisposeSubscriptionAsync(deleteSubscription, cancellationToken).ConfigureAwait(false);
            _subscription = new MonSubscription
            {
                KeepAliveCount = (uint)prototype.KeepAliveCount,
                LifetimeCount = (uint)prototype.LifetimeCount,
                PublishingEnabled = true,
                Priority = prototype.SubscriptionPriority,
                PublishingInterval = prototype.PublishingInterval,
                MaxNotificationsPerPublish = (uint)prototype.MaxNotificationsPerPublish,
                TimestampsToReturn = TimestampsToReturn.Both
            };
            // A new subscription carries the current settings already, so the pending settings
            // flag is cleared.
            _savedSettingsModified = new MonImmutableTrue();
            foreach (var addrObtainer in this.Cast<IMonAddressObtainer<IMonOpcUaClientDataAddressPrototype>>())
            {
                // Obtainers with update rate 0 get no monitored items, which matches the add and
                // remove interceptors that ignore a zero rate.
                if (addrObtainer.UpdateRate == 0) continue;
                foreach (var obtInfo in addrObtainer.Addresses)
                {
                    var address = obtInfo.Item1;
                    var item = MonOpcUaClientUtils.CreateMonitoredItemBy(prototype, address, obtInfo.Item2);
                    obtInfo.Item2.Handle = item;
                    _subscription.AddItem(item);
                }
            }

            // Applies the device's sampling, queue, discard and filter settings to all new items
            // before they are created on the server.
            ModifyMonitoredItemsSettings(prototype);

            driver.Session.AddSubscription(_subscription);
            // The subscription is created on the server only after it is added to the session and
            // all items are queued.
            await _subscription.CreateAsync(cancellationToken).ConfigureAwait(false);
            SetInitialValues(driver, _subscription.MonitoredItems);
            Owner.DiagnosticService.SetCommunicationState(true);
            SubscriptionCreated?.Invoke(this, EventArgs.Empty);
            // The server may revise the requested values; each difference is logged as a warning
            // and the subscription is kept as it is.
            if (!_subscription.CurrentPublishingEnabled)
                Owner.Log(Devices.Runtime.Properties.Resources.Warn_MonOpcUaClientRuntimeDeviceBase_The_subscription_publishing_disabled_by_the_server,
                    MonLogEventType.Warning);
            if (_subscription.CurrentKeepAliveCount != prototype.KeepAliveCount)
                Owner.Log(string.Format(Devices.Runtime.Properties.Resources.Warn_MonOpcUaClientRuntimeDeviceBase_The_subscription_keep_alive_count_revised_by_the_server,
                    prototype.KeepAliveCount, _subscription.CurrentKeepAliveCount), MonLogEventType.Warning);
            if (_subscription.CurrentLifetimeCount != prototype.LifetimeCount)
                Owner.Log(string.Format(Devices.Runtime.Properties.Resources.Warn_MonOpcUaClientRuntimeDeviceBase_The_subscription_lifetime_count_revised_by_the_server,
                    prototype.LifetimeCount, _subscription.CurrentLifetimeCount), MonLogEventType.Warning);
            if (_subscription.CurrentPriority != prototype.SubscriptionPriority)
                Owner.Log(string.Format(Devices.Runtime.Properties.Resources.Warn_MonOpcUaClientRuntimeDeviceBase_The_subscription_priority_revised_by_the_server,
                    prototype.SubscriptionPriority, _subscription.CurrentPriority), MonLogEventType.Warning);
            if (Math.Abs(_subscription.CurrentPublishingInterval - prototype.PublishingInterval) > 0.0001)
                Owner.Log(string.Format(Devices.Runtime.Properties.Resources.Warn_MonOpcUaClientRuntimeDeviceBase_The_subscription_publishing_interval_revised_by_the_server,
                    prototype.PublishingInterval, (ulong)_subscription.CurrentPublishingInterval), MonLogEventType.Warning);
        }

        private async Task ProcessSubscription(IMonChannelService<MonOpcUaClientDriver> cs, MonSpecialActionParameters @params)
        {
            // ReapplyingChanges is in seconds; for example 5 gives a 5000 ms retry interval.
            var timeout = CyclePrototype.ReapplyingChanges * 1000u;
            var modified = false;
            // Switching to Poll mode deletes an existing subscription on the server.
            if (CyclePrototype.UpdateMode == MonOpcUaClientUpdateMode.Poll && _subscription != null)
                await DisposeSubscriptionAsync(true, @params.CancellationToken).ConfigureAwait(false);
            if (CyclePrototype.UpdateMode == MonOpcUaClientUpdateMode.Subscription)
            {
                if (_subscription == null)
                {
                    await CreateSubscriptionAsync(CyclePrototype, cs.CurrentDriver(), false, @params.CancellationToken).ConfigureAwait(false);
                    Owner.Log("Subscription created successfully", MonLogEventType.Success);
                }
                else if (_subscription.Session.Disposed)
                {
                    await CreateSubscriptionAsync(CyclePrototype, cs.CurrentDriver(), false, @params.CancellationToken).ConfigureAwait(false);
                    Owner.Log("The subscription was recreated because the session was destroyed", MonLogEventType.Success);
                }
                else
                {
                    if (_subscription.Session != cs.CurrentDriver().Session)
                    {
                        // the sub does not belong to the current session
                        Owner.ObtainService.ChangeStates((MonRuntimeValueStatus)MonValueStatus.BadSessionClosed, null, MonUpdateStatusLevel.Compulsory);
                        // The old session may still be alive, so the old subscription is deleted
                        // on the server before the new one is built.
                        await CreateSubscriptionAsync(CyclePrototype, cs.CurrentDriver(), true, @params.CancellationToken).ConfigureAwait(false);
                        Owner.Log("The subscription was recreated because the session was replaced", MonLogEventType.Warning);
                    }
                    else if (!_subscription.Created)
                    {
                        // the subscription was marked as not created by some code
                        if (MonDateTimeUtils.IsTimeToEx(ref _retryTime, timeout, false))
                        {
                            ModifyMonitoredItemsSettings(CyclePrototype);
                            await _subscription.CreateAsync(@params.CancellationToken).ConfigureAwait(false);
                            SetInitialValues(cs.CurrentDriver(), _subscription.MonitoredItems);
                            Owner.DiagnosticService.SetCommunicationState(true);
                            Owner.Log("Subscription created successfully", MonLogEventType.Success);
                        }
                    }
                    else
                    {
                        // Item changes raise the flag; ApplyChangesAsync below sends them.
                        if (ModifyMonitoredItemsSettings(CyclePrototype))
                            _itemsModifiedRightNow.TurnOn();
                        if (ModifySubscriptionSettings(CyclePrototype))
                        {
                            modified = true;
                            _savedSettingsModified.TurnOn();
                        }

                        // While session keep-alive is stopped, the staleness check and all server
                        // updates are skipped and the communication state is left as it is.
                        if (_subscription.Session.KeepAliveStopped) return;

                        // Allowed silence is lifetime count times publishing interval in ms,
                        // capped so that adding 2500 ms cannot overflow int. For example 30 × 1000
                        // gives 30 000 + 2500 = 32.5 s.
                        var timeoutInfo = TimeSpan.FromMilliseconds((int)Math.Min(_subscription.CurrentLifetimeCount * _subscription.CurrentPublishingInterval, int.MaxValue - 2500) + 2500);
                        // the notifications has not come for too long
                        var lastNotificationTime = _subscription.LastNotificationTime;
                        if (DateTime.UtcNow - lastNotificationTime > timeoutInfo)
                        {
                            Owner.ObtainService.ChangeStates((MonRuntimeValueStatus)MonValueStatus.BadNoSubscription, null, MonUpdateStatusLevel.Compulsory);
                            // After this rebuild, the checks below run against the new
                            // subscription.
                            await CreateSubscriptionAsync(CyclePrototype, cs.CurrentDriver(), false, @params.CancellationToken).ConfigureAwait(false);
                            Owner.Log("The subscription was recreated because the time of the last notification exceeded the subscription lifetime", MonLogEventType.Warning);
                        }

                        // Because && binds tighter than ||, new item or setting changes are
                        // applied at once. Leftover pending changes are retried only when
                        // ReapplyingChanges is above 0, and then at most once per interval.
                        // IsTimeToEx is only reached, and its timer only moved, when those earlier
                        // conditions hold.
                        if (_itemsModifiedRightNow.Value || modified
                            || CyclePrototype.ReapplyingChanges > 0
                            && (_subscription.ChangesPending || _savedSettingsModified.Value)
                            && MonDateTimeUtils.IsTimeToEx(ref _retryTime, timeout, false))
                        {
                            // firstly modify a subscription if it was modified, then modify monitored items to avoid exceptions
                            if (modified || _savedSettingsModified.Value)
                            {
                                await _subscription.ModifyAsync(@params.CancellationToken).ConfigureAwait(false);
                                // The flag is cleared only after ModifyAsync succeeds, so a failed
                                // modify is retried on a later pass.
                                _savedSettingsModified = new MonImmutableTrue();
                                SubscriptionModified?.Invoke(this, EventArgs.Empty);
                            }

                            if (_itemsModifiedRightNow.Value || _subscription.ChangesPending)
                            {
                                // Where is deferred, so this filter runs inside SetInitialValues
                                // after ApplyChangesAsync, when newly added items have server
                                // status and still lack an initial value.
                                var items = _subscription.MonitoredItems?.Where(item => !((MonMonitoringItemHandle)item.Handle).HasInitialValue);
                                await _subscription.ApplyChangesAsync(@params.CancellationToken).ConfigureAwait(false);
                                SetInitialValues(cs.CurrentDriver(), items);
                                MonitoredItemsModified?.Invoke(this, EventArgs.Empty);
                            }
                        }

                        Owner.DiagnosticService.SetCommunicationState(true);
                    }
                }
            }
        }

        private async Task ProcessDetachedSubscriptions(MonSpecialActionParameters @params)
        {
            var lds = Owner.GetService<MonLinkedDeviceService>();
            // Each detached linked device has its subscription deleted on the server.
            if (lds.DetachedDevices != null)
                foreach (var subDevice in lds.DetachedDevices)
                    await subDevice.GetService<IMonOpcUaObtainService>().DisposeSubscriptionAsync(true, @params.CancellationToken).ConfigureAwait(false);
            if (lds.ModifiedDevices != null)
                foreach (var conf in lds.ModifiedDevices)
                    if (!conf.Item2)
                        await conf.Item1.GetService<IMonOpcUaObtainService>().DisposeSubscriptionAsync(true, @params.CancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The live subscription, or null when none exists, as held by this service.
        /// </summary>
        public MonSubscription Subscription => _subscription;
    }
}
