/*
 * Connects a polled SNMP device by opening a UDP client to the host and port of its current
 * prototype and wrapping the client, with the community, in a request bundle. Settings validation
 * throws if host, port or community differ from the current prototype. Reconnecting in place is
 * not supported, and disconnecting does nothing here.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Runtime.Socket;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    public class MonSnmpChannel : MonChannelService<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype>
    {
        public MonSnmpChannel([NotNull] IMonRuntimeDevice<MonSnmpRequestDevicePrototype> owner) : base(owner)
        {
        }

        protected override void SetCommunicationStateAfterConnect(MonSnmpRequestDevicePrototype channel)
        {
        }

        protected override void ThrowOrValidateChannelSettingsCore(MonSnmpRequestDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // Any change of host, port or community makes the current connection unusable for the
            // new settings.
            if ((driverPrototype.Host != CyclePrototype.Host ||
                 driverPrototype.Port != CyclePrototype.Port) ||
                 driverPrototype.Community != CyclePrototype.Community)
            {
                // IsIntent is set on the exception to mark this failure as intended rather than a
                // fault on the wire.
                throw new MonCommunicationException(false) { IsIntent = true };
            }
        }

        protected override async Task<MonSnmpRequestBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            var proto = CyclePrototype;
            // RequestTimeout is passed for both arguments that follow the port.
            var client = await MonUpdConnector.GetUdpClientAsync(
                proto.Host,
                proto.Port,
                proto.RequestTimeout,
                proto.RequestTimeout,
                65536,
                cancellationToken).ConfigureAwait(false);
            return new MonSnmpRequestBundle(proto.Host, proto.Port, proto.Community, client);
        }

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
            // Any reconnect request fails with NotSupportedException.
            throw new NotSupportedException();
        }

        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected override bool ShouldBeUncertainAfterConnection
        {
            get { return false; }
        }
    }
}
