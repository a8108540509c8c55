/*
 * Manages the IEC 104 connection of a primary device: it builds a connection and device bundle
 * from the cycle prototype, wires connection and ASDU callbacks, optionally enables TLS, and
 * disconnects through the current driver. Connection events are written to
 * MonIec104ChannelDiagnosticService and raised again as ConnectionChanged. Received ASDUs are
 * raised as AsduReceived and queued on the current driver as unsolicited data. SpecialActionAsync
 * drives the connection and switches the communication state of active diagnostic services when
 * the driver's StartDT flag changes.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Connections;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services
{
    public class MonIec104ChannelService : MonIec60870ChannelService<MonIEC104DeviceBundle, IMonIEC104PrimaryDevicePrototype>, IMonPrototypedService<IMonIEC104PrimaryDevicePrototype>, IMonSpecialActionProducer
    {
        /// <summary>
        /// Fallback TLS certificate, fetched from the server context in PrototypeChanged and used
        /// when the prototype has no client certificate.
        /// </summary>
        private X509Certificate2 _serverCertificate;

        public event EventHandler<int> ConnectionChanged;

        public event EventHandler<ASDU> AsduReceived;

        public MonIec104ChannelService([NotNull] IMonRuntimeDevice<IMonIEC104PrimaryDevicePrototype> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Left empty; communication state is set by SpecialActionAsync when StartDT changes.
        /// </summary>
        protected override void SetCommunicationStateAfterConnect(IMonIEC104PrimaryDevicePrototype channel)
        {
        }

        protected override void ThrowOrValidateChannelSettingsCore(IMonIEC104PrimaryDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // Any difference from the cycle prototype in host, port, timers, K, W, TLS or queue
            // settings rejects the settings. Certificates are compared by thumbprint, so two
            // missing certificates match, but a missing one and a present one do not.
            if (driverPrototype.Host != CyclePrototype.Host ||
                driverPrototype.Port != CyclePrototype.Port ||
                driverPrototype.T0 != CyclePrototype.T0 ||
                driverPrototype.T1 != CyclePrototype.T1 ||
                driverPrototype.T2 != CyclePrototype.T2 ||
                driverPrototype.T3 != CyclePrototype.T3 ||
                driverPrototype.K != CyclePrototype.K ||
                driverPrototype.W != CyclePrototype.W ||
                driverPrototype.UseSsl != CyclePrototype.UseSsl ||
                driverPrototype.ClientCertificate?.Certificate.Thumbprint != CyclePrototype.ClientCertificate?.Certificate.Thumbprint ||
                driverPrototype.CustomCaCertificate?.Certificate.Thumbprint != CyclePrototype.CustomCaCertificate?.Certificate.Thumbprint ||
                driverPrototype.SslVerificationMode != CyclePrototype.SslVerificationMode ||
                driverPrototype.OperationMode != CyclePrototype.OperationMode ||
                driverPrototype.MaxQueueSize != CyclePrototype.MaxQueueSize ||
                driverPrototype.RequestTimeout != CyclePrototype.RequestTimeout)
            {
                throw new MonCommunicationException(false) { IsIntent = true };
            }
        }

        protected override async Task<MonIEC104DeviceBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            var chp = CyclePrototype;
            var driverParams = new APCIParameters
            {
                T0 = chp.T0,
                T1 = chp.T1,
                T2 = chp.T2,
                T3 = chp.T3,
                K = chp.K,
                W = chp.W
            };

            var client = new MonCS104Connection(chp);
            // Handlers are registered before Connect is awaited, so events raised while connecting
            // already reach ConnectionHandler and AsduReceivedHandler.
            client.SetConnectionHandler(ConnectionHandler, null);
            client.SetASDUReceivedHandler(AsduReceivedHandler, null);
            if (chp.UseSsl)
            {
                // Uses the prototype's client certificate when present, otherwise the certificate
                // cached by PrototypeChanged; the server's certificate is checked by
                // CertificateValidationCallback.
                var info = new TlsSecurityInformation(chp.ClientCertificate?.Certificate ?? _serverCertificate)
                    {
                        CertificateValidationCallback = CertificateValidationCallback
                    };
                
                client.SetTlsSecurity(info);
            }

            // The bundle is built before the connection attempt and is returned only if Connect
            // completes without throwing.
            var bundle = new MonIEC104DeviceBundle((MonRuntimeIEC104PrimaryDevice)Owner, chp.Host, chp.Port, client, driverParams,
                chp.UseSsl, chp.ClientCertificate?.Certificate.Thumbprint, chp.CustomCaCertificate?.Certificate.Thumbprint, chp.SslVerificationMode,
                chp.OperationMode, chp.MaxQueueSize, chp.RequestTimeout);

            await client.Connect(cancellationToken).ConfigureAwait(false);
            return bundle;
        }

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
            throw new System.NotSupportedException();
        }

        protected override async Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            await CurrentDriver().Client.DisconnectAsync(intent, cancellationToken).ConfigureAwait(false);
        }

        protected override bool ShouldBeUncertainAfterConnection => true;

        public void PrototypeChanged(IMonServerContext context, IMonIEC104PrimaryDevicePrototype old, IMonIEC104PrimaryDevicePrototype @new)
        {
            // Only the first call loads the certificate; later prototype changes keep it.
            if (_serverCertificate == null)
            {
                _serverCertificate = context.GetOwnCertificate();
            }
        }

        private void ConnectionHandler(object parameter, MonConnectionEvent connectionEvent)
        {
            // The event enum is stored as an int in the diagnostic property and handed to
            // ConnectionChanged subscribers in the same form.
            var lastConnectionEventValue = (int)connectionEvent;
            Owner.GetService<MonIec104ChannelDiagnosticService>().LastConnectionEvent.Value = lastConnectionEventValue;
            ConnectionChanged?.Invoke(this, lastConnectionEventValue);
        }

        private bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Validation reads the commissioned prototype at handshake time, not CyclePrototype,
            // to get the verification mode and the custom CA certificate.
            Owner.GetState(MonRuntimeStateType.Commissioned, out IMonIEC104PrimaryDevicePrototype prototype);
            return MonCertificateUtils.CertificateValidationCallback(prototype.SslVerificationMode, certificate, prototype.CustomCaCertificate);
        }

        private bool AsduReceivedHandler(object parameter, ASDU asdu)
        {
            AsduReceived?.Invoke(this, asdu);
            // Subscribers see the ASDU first. It is then queued with the current UTC time and
            // int.MaxValue as the second argument, and dropped without error when there is no
            // current driver. Returning true reports the ASDU as handled.
            CurrentDriver()?.AddUnsolicitedData(new MonAsduItem(0, asdu.Ca, asdu.TypeId, DateTime.UtcNow, asdu), int.MaxValue);

            return true;
        }

        public async Task SpecialActionAsync(MonSpecialActionParameters @params)
        {
            // Gets the channel service through Owner.Gcs rather than using this instance, then
            // samples StartDT before and after HandleConnectionAsync.
            var cs = Owner.Gcs.GetChannelService<MonIEC104DeviceBundle>();

            var oldState = cs.CurrentDriver().StartDT;
            await cs.CurrentDriver().Client.HandleConnectionAsync(@params.CancellationToken).ConfigureAwait(false);
            var newState = cs.CurrentDriver().StartDT;

            // Only a change of the flag has an effect: false to true marks every active diagnostic
            // service as communicating, true to false marks them as not communicating, and an
            // unchanged flag does nothing.
            if (newState && !oldState)
            {
                Owner.TraversalActive<IMonDiagnosticService>(ds => ds.SetCommunicationState(true));
            }
            else if (!newState && oldState)
            {
                Owner.TraversalActive<IMonDiagnosticService>(ds => ds.SetCommunicationState(false));
            }
        }
    }
}
