/*
 * Receives SNMP v1 traps for a device: it attaches only v1 trap addresses and reads each trap's
 * OID from its Enterprise field. The shared trap base filters the bundle's buffer by sender
 * address and community. Polling members throw NotSupportedException, because trap values come
 * through the unsolicited path. A handler also puts v1 trap events that pass the same sender and
 * community check into the base's messages queue.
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
    public class MonSnmpTrapV1Obtainer : MonSnmpTrapObtainer<TrapV1Message>
    {
        public MonSnmpTrapV1Obtainer(uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) : base(dispatcherUpdateRate, owner) { }

        /// <summary>
        /// The check uses ip and community as last set by the base's GetUnsolicitedValues; until
        /// that first runs, ip is null and no trap passes.
        /// </summary>
        private void DriverBundleOnTrapV1Revieved(object sender, TrapV1MessageReceivedEventArgs eventArgs)
        {
            if (Equals(eventArgs.Sender.Address, ip) && eventArgs.TrapV1Message.Community() == community)
            {
                messages.Enqueue(eventArgs.TrapV1Message);
            }
        }

        #region MonSnmpObtainer implementation

        /// <summary>
        /// A v1 trap obtainer takes the v1 trap addresses; trap obtainers are not polled, so group
        /// generation throws; it must not be reached for this type.
        /// </summary>
        protected override void CanBeAttachedCore(MonSnmpTrapDataAddressPrototype address, MonImmutableTrue signal)
        {
            // Addresses of any other version leave the signal off and are not attached here.
            if (address.Version == MonSnmpTrapVersion.TrapV1)
            {
                signal.TurnOn();
            }
        }

        protected override ObjectIdentifier GetTrapOid(TrapV1Message message) => message.Enterprise;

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
