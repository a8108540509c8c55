using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Runtime.Snmp.Block;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    /// <summary>
    /// Shared base for trap receivers. Matching messages are queued by the version-specific
    /// handlers; none of the polling members are supported.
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

        protected override MonObtainCapabilities GetObtainCapabilities(MonSnmpTrapDevicePrototype device)
        {
            throw new NotSupportedException(); 
        }

        protected override MonSourceValuesOrder GetOriginValuesOrder(MonSnmpTrapDevicePrototype prototype)
        {
            throw new NotSupportedException();
        }

        protected override void InspectCore(MonSnmpTrapDevicePrototype device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
        {
            throw new NotSupportedException();
        }

        protected override void GetUnsolicitedValues(MonSnmpTrapBundle driver, MonSnmpTrapDevicePrototype device, IList<MonAddressValueSetCollection> data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Concurrent queue, so trap events raised on a listener thread can enqueue while another
        /// thread drains it.
        /// </summary>
        internal readonly ConcurrentQueue<TMessageType> messages = new ConcurrentQueue<TMessageType>();
        /// <summary>
        /// Together with ip, filters incoming traps: only messages from this address with this
        /// community are queued.
        /// </summary>
        protected OctetString community;
        protected string host;
        protected int port;
        protected IPAddress ip;

        public uint DispatcherUpdateRate => _dispatcherUpdateRate;
    }
}
