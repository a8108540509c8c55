/*
 * Manages the connection to the S7 PLC. ConnectAsyncImpl opens a TCP connector from the current
 * cycle prototype and wraps it in a new driver bundle. DisconnectAsyncImpl disconnects the current
 * driver's client, and SpecialActionAsync performs the S7 ISO connection on that driver once.
 * Settings validation forces a communication failure when any connection setting in a new
 * prototype differs from the one in use, and reconnecting in place throws NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.Runtime.Socket;
using Sharp7;

namespace Briretec.Mos.Devices.Runtime.S7.Services {
	public class MonS7ChannelService :
		MonChannelService<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype>,
		IMonSpecialActionProducer {

		public MonS7ChannelService([NotNull] IMonRuntimeDevice<MonS7EthernetDevicePrototype> owner) : base(owner) {
		}
		
		protected override void SetCommunicationStateAfterConnect(MonS7EthernetDevicePrototype channel) {
			Owner.DiagnosticService.SetCommunicationState(true);
		}

		protected override void ThrowOrValidateChannelSettingsCore(MonS7EthernetDevicePrototype driverPrototype) {
			base.ThrowOrValidateChannelSettingsCore(driverPrototype);
			
			// Compares all eight connection settings, RequestTimeout included, against
			// CyclePrototype; any difference throws a MonCommunicationException with IsIntent set.
			if (driverPrototype.Host != CyclePrototype.Host || driverPrototype.Slot != CyclePrototype.Slot ||
				driverPrototype.Rack != CyclePrototype.Rack || driverPrototype.ConnectionType != CyclePrototype.ConnectionType ||
				driverPrototype.MaxPduSize != CyclePrototype.MaxPduSize ||
				driverPrototype.ConnectionTimeout != CyclePrototype.ConnectionTimeout ||
				driverPrototype.RequestTimeout != CyclePrototype.RequestTimeout ||
				driverPrototype.Port != CyclePrototype.Port) {
				
				throw new MonCommunicationException(false) {IsIntent = true};
			}
		}

		protected override async Task<MonS7EthernetDriverBundle> ConnectAsyncImpl(CancellationToken cancellationToken) {
			MonS7EthernetDevicePrototype proto = CyclePrototype;
			// Only the TCP connection is opened here; the ISO connection is made later by
			// SpecialActionAsync.
			var device = await MonTcpConnector.ConnectAsync(proto.Host,
                proto.Port, proto.ConnectionTimeout, proto.RequestTimeout, null, null, cancellationToken).ConfigureAwait(false);
			
			return new MonS7EthernetDriverBundle(
				proto.ConnectionType, proto.MaxPduSize, proto.Rack, proto.Slot,
				proto.Host, proto.ConnectionTimeout, proto.RequestTimeout, proto.Port, device);
		}

        protected override void ReconnectImpl(CancellationToken cancellationToken) {
			throw new NotSupportedException();
		}

		protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken) {
			CurrentDriver().Client.Disconnect();
			return Task.CompletedTask;
		}
		
		protected override bool ShouldBeUncertainAfterConnection => false;

		/// <summary>
		/// Gets the channel service through Owner.Gcs rather than using this instance, and connects
		/// ISO with the host, rack and slot of CyclePrototype. If that call throws, the flag stays
		/// false, so the next call tries again.
		/// </summary>
		public async Task SpecialActionAsync(MonSpecialActionParameters @params) {
			IMonChannelService<MonS7EthernetDriverBundle> cs = Owner.Gcs.GetChannelService<MonS7EthernetDriverBundle>();

			if (cs.CurrentDriver().IsoConnectionInitialized == false) {
				await cs.CurrentDriver().Client.ISOConnectionAsync(CyclePrototype.Host,
                    CyclePrototype.Rack, CyclePrototype.Slot, @params.CancellationToken).ConfigureAwait(false);
				cs.CurrentDriver().IsoConnectionInitialized = true;
			}
		}
	}
}
