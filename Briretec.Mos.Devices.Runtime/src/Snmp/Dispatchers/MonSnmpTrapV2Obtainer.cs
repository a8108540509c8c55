/*
 * Receives SNMP v2 traps for a device: it attaches only v2 trap addresses and takes the OID each
 * address is matched against from the trap's Enterprise. The shared trap base does the filtering
 * of the bundle's buffer by sender address and community. Polling members throw
 * NotSupportedException, since values come through the unsolicited path. A handler can also queue
 * v2 trap events that pass the same sender and community check into the base's messages queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;
using Lextm.SharpSnmpLib;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    public class MonSnmpTrapV2Obtainer : MonSnmpTrapObtainer<TrapV2Message>
    {
        public MonSnmpTrapV2Obtainer(uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) : base(dispatcherUpdateRate, owner) { }

        /// <summary>
        /// The check uses ip and community as last set by the base's GetUnsolicitedValues; before
        /// that first runs, ip is null and no trap passes.
        /// </summary>
        private void DriverBundleOnTrapV2Revieved(object sender, TrapV2MessageReceivedEventArgs eventArgs)
        {
            if (Equals(eventArgs.Sender.Address, ip) && eventArgs.TrapV2Message.Community() == community)
            {
                messages.Enqueue(eventArgs.TrapV2Message);
            }
        }

        #region MonSnmpObtainer implementation

        /// <summary>
        /// A v2 trap obtainer takes the v2 trap addresses; trap obtainers are not polled, so group
        /// generation throws; it must not be reached for this type.
        /// </summary>
        protected override void CanBeAttachedCore(MonSnmpTrapDataAddressPrototype address, MonImmutableTrue signal)
        {
            // Addresses of any other version leave the signal off and are not attached here.
            if (address.Version == MonSnmpTrapVersion.TrapV2)
            {
                signal.TurnOn();
            }
        }

        protected override ObjectIdentifier GetTrapOid(TrapV2Message message) => message.Enterprise;

        protected override IEnumerable<IMonPollingGroup<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>, int>> GeneratePollingGroups(CancellationToken cancellationToken)
        {
            // Values are only gathered from the trap buffer; no polling group is built.
            throw new NotSupportedException();
        }

        protected override IMonPollingGroup<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>, int> GetGroupInstance()
        {
            throw new NotSupportedException();
        }

        protected override IComparer<int> GroupComparer
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
