/*
 * Groups OPC UA client addresses into capacity blocks and turns buffered subscription
 * notifications into data sets, one per address. When an update rate is set, adding the first tag
 * of an address or removing its last tag queues a change in ModifiedItems for the subscription.
 * ScanValues reads the driver's data buffer and keeps only notifications from the scan's
 * subscription. It maps each one to its address through the monitored item's handle and collects
 * the values per address.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Runtime.OpcUa;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
    public class MonOpcUaClientController<TDevice> :
        MonCapacityBlockController
        <
            MonOpcUaClientDriver,
            IMonOpcUaClientDataAddressPrototype,
            IMonOpcUaClientDataAddressPrototype,
            TDevice,
            MonOpcUaClientScanInfo<TDevice>,
            MonCapacityAddressBlock<MonOpcUaClientDriver, IMonOpcUaClientDataAddressPrototype, TDevice, IMonOpcUaClientDataAddressPrototype>
        > where TDevice : IMonOpcUaClientDevicePrototype
    {
        /// <summary>
        /// Pending subscription changes in arrival order; the tag interceptors fill it.
        /// </summary>
        private readonly Queue<MonOpcUaModifiedItem> _modifiedItems = new Queue<MonOpcUaModifiedItem>();

        public MonOpcUaClientController(
            uint updateRate,
            int size,
            IMonRuntimeBlockDevice owner) :
            base(
                updateRate,
                size,
                owner)
        { }

        /// <summary>
        /// Reports that blocks are not kept in ascending address order.
        /// </summary>
        public override bool EnsuresAscendingOrder => false;

        protected override Func<IMonOpcUaClientDataAddressPrototype, bool> CreateAddressValidationFunction(
            MonDispatcherPrepareArgs<TDevice, MonOpcUaClientDriver> args) => null;

        /// <summary>
        /// Every address is accepted as a token.
        /// </summary>
        protected override void CheckIsTokenCore(IMonOpcUaClientDataAddressPrototype address, MonImmutableTrue signal) =>
            signal.TurnOn();

        protected override MonCapacityAddressBlock<MonOpcUaClientDriver, IMonOpcUaClientDataAddressPrototype, TDevice, IMonOpcUaClientDataAddressPrototype> GetChunkInstance() => new MonOpcUaClientBlock<TDevice>(Owner);

        public override IMonOpcUaClientDataAddressPrototype ExtractKeyFromAddress(
            IMonOpcUaClientDataAddressPrototype prototype) => prototype;

        /// <summary>
        /// Keys are the prototypes themselves, ordered by an ordinal comparison of ToString; a new
        /// comparer is built on each access.
        /// </summary>
        protected override IComparer<IMonOpcUaClientDataAddressPrototype> KeyComparer =>
            new MonKeyComparer<IMonOpcUaClientDataAddressPrototype, string>(x => x.ToString(), StringComparer.Ordinal);

        protected override IComparer<IMonOpcUaClientDataAddressPrototype> AddressComparer
        {
            get => new MonKeyComparer<IMonOpcUaClientDataAddressPrototype, string>(x => x.ToString(), StringComparer.Ordinal);
        }

        protected override void AddTagInterceptor(MonDispatcherAddArgs<TDevice, IMonOpcUaClientDataAddressPrototype> args)
        {
            base.AddTagInterceptor(args);
            // Only the first tag of an address queues an Add, so several tags on one address queue
            // a single Add; with UpdateRate zero nothing is queued.
            if (UpdateRate != default && args.FirstTag)
            {
                _modifiedItems.Enqueue(
                    new MonOpcUaModifiedItem(
                        args.Address,
                        MonOpcUaModifyMode.Add,
                        args.Info));
            }
        }

        protected override void RemoveTagInterceptor(MonDispatcherRemoveArgs<TDevice, IMonOpcUaClientDataAddressPrototype> args)
        {
            base.RemoveTagInterceptor(args);
            // Mirrors the add path: a Remove is queued only when the address loses its last tag.
            if (UpdateRate != default && args.LastTag)
            {
                _modifiedItems.Enqueue(
                    new MonOpcUaModifiedItem(
                        args.Address,
                        MonOpcUaModifyMode.Remove,
                        args.Info));
            }
        }

        protected override MonAddressDataSetCollection ScanValues(MonOpcUaClientScanInfo<TDevice> info)
        {
            MonAddressDataSetKeyedCollection<IMonOpcUaClientDataAddressPrototype> result =
                new MonAddressDataSetKeyedCollection<IMonOpcUaClientDataAddressPrototype>();
            // The monitored item lookup is cached per run of equal client handles: buffer items
            // with handles 4, 4, 7 cause only two lookups. A null lookup result is cached too, so
            // the following items with that handle are skipped.
            uint? lastClientHandle = default;
            MonitoredItem itemForHandle = null;

            foreach (MonOpcUaClientScanBufferItem item in info.Bundle.DataBuffer)
            {
                // Notifications from other subscriptions are ignored.
                if (item.SubscriptionId == info.Subscription?.Id)
                {
                    if (lastClientHandle != item.ClientHandle)
                    {
                        itemForHandle = info.Subscription?.FindItemByClientHandle(item.ClientHandle);
                        lastClientHandle = item.ClientHandle;
                    }
                    if (itemForHandle != default)
                    {
                        // Expects the monitored item's Handle to hold a MonMonitoringItemHandle,
                        // which links back to the address and its info.
                        var handle = (MonMonitoringItemHandle)itemForHandle.Handle;
                        var address = handle.AddressProto;
                        MonRuntimeValueStatus status = MonOpcUaUtils.TransformOpcUaCodeToStatus(item.Data.StatusCode);
                        // The device setting picks the source or server timestamp; any other
                        // setting stamps the value with the current UTC time.
                        DateTime timestamp = info.Device.UsedTimestamp switch
                        {
                            MonOpcUaClientTimestampSettings.Source => item.Data.SourceTimestamp,
                            MonOpcUaClientTimestampSettings.Server => item.Data.ServerTimestamp,
                            _ => DateTime.UtcNow,
                        };

                        // A bad status code gives a value state with no value that still carries
                        // the status and timestamp.
                        MonRawValueState value = StatusCode.IsBad(item.Data.StatusCode)
                            ? MonRawValueState.CreateWithoutValue(address.DataType, status, timestamp)
                            : MonRawValueState.CreateFromValue(address.DataType, item.Data.Value, status, timestamp);
                        // The first notification for an address creates its data set and later
                        // ones append to it, so two notifications for address A give one set with
                        // two values in buffer order.
                        if (!result.TryGetValue(address, out var itemResult))
                        {
                            itemResult = new MonAddressDataSet(address, value, handle.Info);
                            result.Add(itemResult);
                        }
                        else
                        {
                            itemResult.Values.Add(value);
                        }
                    }
                }
            }

            return new MonAddressDataSetCollection(result);
        }

        /// <summary>
        /// Returns the live queue, not a copy.
        /// </summary>
        public Queue<MonOpcUaModifiedItem> ModifiedItems => _modifiedItems;
    }
}
