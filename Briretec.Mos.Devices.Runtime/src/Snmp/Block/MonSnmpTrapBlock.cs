/*
 * Polling group for SNMP trap addresses that does no reading of its own: a poll yields a null
 * collection, any trap address can be attached, and asking it for a group key throws
 * NotSupportedException.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Properties;
using Briretec.Mos.Devices.Runtime.Snmp;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Runtime.Snmp.Block
{
    public class MonSnmpTrapBlock : 
        MonPollingGroup<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>, uint[]>
    {
        public MonSnmpTrapBlock([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<MonSnmpTrapDevicePrototype, MonSnmpTrapBundle> @params)
        {
            // The task completes at once with a null result rather than an empty collection.
            return Task.FromResult<MonAddressValueSetCollection>(null);
        }

        /// <summary>
        /// Every address is accepted, whatever its settings.
        /// </summary>
        public override bool CanBeAttached(MonSnmpTrapDataAddressPrototype address)
        {
            return true;
        }

        protected override uint[] CreateGroupKey()
        {
            // No key can be built for this group, so any caller that needs one fails here.
            throw new NotSupportedException();
        }
    }
}
