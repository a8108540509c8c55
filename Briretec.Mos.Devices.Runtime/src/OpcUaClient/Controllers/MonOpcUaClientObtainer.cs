/*
 * Groups OPC UA client addresses into read blocks and gathers subscription notifications from the
 * driver. Addresses are keyed by the prototype itself and ordered by an ordinal comparison of
 * their ToString text. Each group is a MonOpcUaClientBlock, which polls only in Poll mode.
 * GetUnsolicitedValues walks driver.UnsolicitedBuffer, keeps the notifications that belong to the
 * obtain service's current subscription, and resolves each one to its address through the
 * monitored item's handle. It then merges all values per address into one collection.
 */
using System;
using System.Collections.Generic;

using Briretec.Common.Utils;

using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Runtime.OpcUa;
using Briretec.Mos.Core.Utils;

using Briretec.Mos.Devices.Runtime.OpcUaClient.Services;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;


using MonKeyComparer = Briretec.Mos.Core.Utils.MonKeyComparer<Briretec.Mos.Devices.OpcUaClient.Addresses.IMonOpcUaClientDataAddressPrototype, string>;

using Opc.Ua;
using Opc.Ua.Client;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
    public class MonOpcUaClientObtainer<TDevice> :
        MonAggregatedCountObtainer<MonOpcUaClientDriver, TDevice,
            IMonOpcUaClientDataAddressPrototype, IMonOpcUaClientDataAddressPrototype,
            MonAggregatedCountGroup<MonOpcUaClientDriver, TDevice, IMonOpcUaClientDataAddressPrototype, IMonOpcUaClientDataAddressPrototype>>
        where TDevice : IMonOpcUaClientDevicePrototype
    {
        private const bool STRICT = true;

        /// <summary>
        /// Shared by Comparer and KeyComparer, so two prototypes whose ToString text matches
        /// ordinally count as the same key.
        /// </summary>
        private static readonly MonKeyComparer ComparerInstance = new MonKeyComparer(x => x.ToString(), StringComparer.Ordinal);

        /// <inheritdoc />
        public MonOpcUaClientObtainer(uint updateRate, MonAggregatedCount constraint,
            IMonRuntimeBlockDevice owner)
            : base(updateRate, constraint, owner)
        {}

        protected override MonSourceValuesOrder GetOriginValuesOrder(TDevice prototype)
        {
            return MonSourceValuesOrder.Vertical;
        }

        protected override void CanBeAttachedCore(IMonOpcUaClientDataAddressPrototype address, MonImmutableTrue signal)
        {
            //We accept immutable instance because there is no restriction here
            signal.TurnOn();
        }

        /// <inheritdoc />
        protected override MonAggregatedCountGroup<MonOpcUaClientDriver, TDevice, IMonOpcUaClientDataAddressPrototype, IMonOpcUaClientDataAddressPrototype> GetGroupInstance()
        {
            // Each new group is a block bound to the same owner device.
            return new MonOpcUaClientBlock<TDevice>(Owner);
        }

        protected override IMonOpcUaClientDataAddressPrototype GetAddressKey(IMonOpcUaClientDataAddressPrototype prototype)
        {
            return prototype;
        }

        protected override IComparer<IMonOpcUaClientDataAddressPrototype> KeyComparer => ComparerInstance;

        /// <summary>
        /// Subscription devices offer only Write, Poll devices only Read, and any other mode gets
        /// All capabilities.
        /// </summary>
        protected override MonObtainCapabilities GetObtainCapabilities(TDevice device)
        {
            switch (device.UpdateMode)
            {
                case MonOpcUaClientUpdateMode.Subscription:
                    return MonObtainCapabilities.Write;
                case MonOpcUaClientUpdateMode.Poll:
                    return MonObtainCapabilities.Read;
                default:
                    return MonObtainCapabilities.All;
            }
        }

        protected override IComparer<IMonOpcUaClientDataAddressPrototype> Comparer => ComparerInstance;

        public override int Order => 0;

        protected override void GetUnsolicitedValues(MonOpcUaClientDriver driver, TDevice device, IList<MonAddressValueSetCollection> data)
        {
            // Keyed by address prototype, so repeated notifications for one address collapse into
            // one value set.
            var outcome = new MonAddressValueSetKeyedCollection<IMonOpcUaClientDataAddressPrototype>();

            // Caches the last lookup: consecutive notifications with the same client handle, such
            // as handles 5, 5, 7, call FindItemByClientHandle twice rather than three times. A
            // null result is cached too.
            uint? lastClientHandle = null;
            MonitoredItem lastMonitoredItem = null;

            var obtainService = Owner.GetService<IMonOpcUaObtainService>();

            foreach (var item in driver.UnsolicitedBuffer)
            {
                var subscriptionId = item.SubscriptionId;

                // Notifications from any other subscription are skipped. When the service has no
                // subscription, the comparison with null is always unequal, so every item is
                // skipped.
                if (subscriptionId != obtainService.Subscription?.Id)
                {
                    continue;
                }

                var clientHandle = item.ClientHandle;

                MonitoredItem monitoredItem;

                if (lastClientHandle == clientHandle)
                {
                    monitoredItem = lastMonitoredItem;
                }
                else
                {
                    monitoredItem = obtainService.Subscription?.FindItemByClientHandle(item.ClientHandle);

                    lastMonitoredItem = monitoredItem;
                    lastClientHandle = item.ClientHandle;
                }

                // Handles that are no longer found in the subscription are ignored.
                if (monitoredItem == null)
                {
                    continue;
                }

                // The monitored item's handle carries the address prototype and the obtainer info
                // used to build the value set.
                var handle = (MonMonitoringItemHandle)monitoredItem.Handle;

                var src = handle.AddressProto;
                var status = MonOpcUaUtils.TransformOpcUaCodeToStatus(item.Data.StatusCode);

                DateTime timestamp;

                // Source or server time comes from the notification; any other setting stamps the
                // local UTC time of processing.
                switch (device.UsedTimestamp)
                {
                    case MonOpcUaClientTimestampSettings.Source:
                        timestamp = item.Data.SourceTimestamp;
                        break;
                    case MonOpcUaClientTimestampSettings.Server:
                        timestamp = item.Data.ServerTimestamp;
                        break;
                    default:
                        timestamp = DateTime.UtcNow;
                        break;
                }

                MonRawValueState obtained;

                // A bad status yields a value-less state of the address type; otherwise the
                // notified value is stored with its status.
                if (StatusCode.IsBad(item.Data.StatusCode))
                {
                    obtained = MonRawValueState.FromType(src.DataType, status, timestamp);
                }
                else
                {
                    obtained = MonRawValueState.FromValue(src.DataType, true, item.Data.Value, status, timestamp);
                }

                if (!outcome.TryGetValue(src, out var forOne))
                {
                    forOne = new MonAddressValueSet(src, obtained, handle.Info);

                    outcome.Add(forOne);
                }
                else
                {
                    // Later notifications for the same address are appended in buffer order.
                    forOne.Values.Add(obtained);
                }
            }

            // Exactly one collection is added per call, even when no notification matched.
            data.Add(new MonAddressValueSetCollection(outcome));
        }
    }
}
