using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Snmp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    /// <summary>
    /// Channel of a trap device: the trap bundle of its port and community, shared with the other
    /// devices on them and given back on disconnect.
    /// </summary>
    public class MonSnmpTrapChannel : MonChannelService<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype>
    {
        public MonSnmpTrapChannel([NotNull] IMonRuntimeDevice<MonSnmpTrapDevicePrototype> owner) : base(owner)
        {
        }

        protected override void SetCommunicationStateAfterConnect(MonSnmpTrapDevicePrototype channel)
        {
        }

        protected override void ThrowOrValidateChannelSettingsCore(MonSnmpTrapDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // The bundle belongs to the port and community; a change of either needs another
            // bundle. The host is only the filter of the obtainers, which follow it.
            if (driverPrototype.Port != CyclePrototype.Port || driverPrototype.Community != CyclePrototype.Community)
            {
                throw new MonCommunicationException(false) { IsIntent = true };
            }
        }

        protected override Task<MonSnmpTrapBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            return Task.FromResult(MonSnmpTrapEngineHelper.GetBundleByPort(CyclePrototype));
        }

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            MonSnmpTrapEngineHelper.HandleDisconnectedBundle(CurrentDriver());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Values taken before a reconnection may be stale, as for the other unsolicited devices.
        /// </summary>
        protected override bool ShouldBeUncertainAfterConnection => true;
    }
}
