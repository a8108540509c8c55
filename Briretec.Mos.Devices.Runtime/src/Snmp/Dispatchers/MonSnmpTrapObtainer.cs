using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Runtime.Snmp.Block;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    /// <summary>
    /// Shared base for trap receivers: values come from the traps in the bundle's unsolicited
    /// buffer; none of the polling members are supported.
    /// </summary>
    public abstract class MonSnmpTrapObtainer<TMessageType> :
        MonDeviceObtainer<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype,
                IMonRuntimeDeviceBase, int,
                    IMonPollingGroup<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype,
                        MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>, int>,
                    MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>
                >
        where TMessageType : ISnmpMessage
    {
        /// <summary>
        /// Interval in milliseconds between refreshes of the resolved host address, here 20000 ms,
        /// i.e. 20 seconds.
        /// </summary>
        public const uint UPDATE_HOST_ADDRESS_INTERVAL_MS = 20000;

        protected MonSnmpTrapBundle _bundle;
        private readonly uint _dispatcherUpdateRate;
        private long _lastReadTimeStamp;
        private long _lastUpdateIpTimeStamp;
        protected bool _isBusy;
        private readonly MonSnmpTrapBlock _block;

        protected MonSnmpTrapObtainer(uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) : base(dispatcherUpdateRate, owner)
        {
            _dispatcherUpdateRate = dispatcherUpdateRate;
            // One trap block per obtainer, bound to the owner passed in.
            _block = new MonSnmpTrapBlock(owner);
        }

        /// <summary>
        /// Orders addresses by their raw OID arrays, then by variable index.
        /// </summary>
        private static readonly MonKeyComparer<MonSnmpTrapDataAddressPrototype, uint[]> AddressComparerInstance =
            new MonKeyComparer<MonSnmpTrapDataAddressPrototype, uint[]>(x => x.Oid, new MonArrayComparer<uint[]>(),
                new MonKeyComparer<MonSnmpTrapDataAddressPrototype, int>(x => x.VariableIndex), MonCompareMode.Ascending);

        /// <summary>
        /// Traps arrive unasked; nothing is polled.
        /// </summary>
        protected override MonObtainCapabilities GetObtainCapabilities(MonSnmpTrapDevicePrototype device) => MonObtainCapabilities.Unsolicited;

        protected override MonSourceValuesOrder GetOriginValuesOrder(MonSnmpTrapDevicePrototype prototype) => MonSourceValuesOrder.Unspecified;

        protected override IComparer<MonSnmpTrapDataAddressPrototype> Comparer => AddressComparerInstance;

        public override int Order => 0;

        /// <summary>
        /// No setting of the device changes the groups or the addresses: there are none to rebuild.
        /// </summary>
        protected override void InspectCore(MonSnmpTrapDevicePrototype device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
        {
        }

        /// <summary>
        /// The traps of the buffer that came from the device's host with its community: an address
        /// takes the variable at its index of each trap with its OID.
        /// </summary>
        protected override void GetUnsolicitedValues(MonSnmpTrapBundle driver, MonSnmpTrapDevicePrototype device, IList<MonAddressValueSetCollection> data)
        {
            // The host's address is resolved again when the host changes, or after
            // UPDATE_HOST_ADDRESS_INTERVAL_MS.
            if (host != device.Host || _lastUpdateIpTimeStamp.IsTimeTo(UPDATE_HOST_ADDRESS_INTERVAL_MS))
            {
                host = device.Host;
                ip = MonNetworkUtils.ResolveDnsAsync(host).GetAwaiter().GetResult();
                _lastUpdateIpTimeStamp = MonDateTimeUtils.UptimeMilliseconds;
            }
            community = new OctetString(device.Community);

            var collection = new MonAddressValueSetCollection();
            foreach (var item in driver.UnsolicitedBuffer)
            {
                if (!(item.Message is TMessageType message) || !Equals(item.Sender.Address, ip) || message.Community() != community)
                    continue;

                var oid = GetTrapOid(message);
                var variables = message.Variables();
                foreach (var (address, info) in Addresses)
                {
                    if (new ObjectIdentifier(address.Oid) == oid)
                    {
                        var variable = address.VariableIndex < variables.Count ? variables[address.VariableIndex].Data : null;
                        collection.Add(new MonAddressValueSet(address, MonSnmpRuntimeUtils.GetValueState(variable, address.DataType, item.ArrivalTimeUtc), info));
                    }
                }
            }

            data.Add(collection);
        }

        /// <summary>
        /// The OID a trap address names: the trap's enterprise.
        /// </summary>
        protected abstract ObjectIdentifier GetTrapOid(TMessageType message);

        /// <summary>
        /// Concurrent queue, so trap events raised on a listener thread can enqueue while another
        /// thread drains it.
        /// </summary>
        internal readonly ConcurrentQueue<TMessageType> messages = new ConcurrentQueue<TMessageType>();
        /// <summary>
        /// Together with ip, filters incoming traps: only messages from this address with this
        /// community are taken.
        /// </summary>
        protected OctetString community;
        protected string host;
        protected int port;
        protected IPAddress ip;

        public uint DispatcherUpdateRate => _dispatcherUpdateRate;
    }
}
