/*
 * Channel service that opens, reconnects and closes the OPC UA session for the primary device,
 * using the settings in CyclePrototype. ConnectAsyncImpl discovers the server endpoints and picks
 * the one whose security policy and mode match. It then builds the client configuration with the
 * cached own certificate and a certificate validator, chooses the user identity, creates the
 * session, sets its keep-alive and wraps it in a MonOpcUaClientDriver.
 * ThrowOrValidateChannelSettingsCore throws an intent communication exception when a driver
 * prototype differs from the cycle prototype in any compared connection setting. PrototypeChanged
 * caches the server's own certificate, which later connections pass into the configuration.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.Runtime.Properties;
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services
{
    public class MonOpcUaChannelService : MonChannelService<MonOpcUaClientDriver, IMonOpcUaClientPrimaryDevicePrototype>,
        IMonPrototypedService<IMonOpcUaClientPrimaryDevicePrototype>
    {
        /// <summary>
        /// Stays null until PrototypeChanged first runs; ConnectAsyncImpl passes whatever value it
        /// holds to GetConfiguration.
        /// </summary>
        private X509Certificate2 _defaultCertificate;

        public MonOpcUaChannelService([NotNull] IMonRuntimeDevice<IMonOpcUaClientPrimaryDevicePrototype> owner)
            : base(owner)
        {
        }

        protected override void SetCommunicationStateAfterConnect(IMonOpcUaClientPrimaryDevicePrototype channel)
        {
            // Reports the channel as communicating through the owner's diagnostic service as soon
            // as the connection is established.
            Owner.DiagnosticService.SetCommunicationState(true);
        }

        protected override void ThrowOrValidateChannelSettingsCore(IMonOpcUaClientPrimaryDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // ConnectionTimeout is not among the compared settings. Certificates are compared by
            // thumbprint through null-conditional access, so two missing certificates count as
            // equal, while a missing certificate against a present one counts as different.
            if (driverPrototype.EndpointUrl != CyclePrototype.EndpointUrl
                || driverPrototype.RequestTimeout != CyclePrototype.RequestTimeout
                || driverPrototype.SessionTimeout != CyclePrototype.SessionTimeout
                || driverPrototype.ChannelRenewalTimeout != CyclePrototype.ChannelRenewalTimeout
                || driverPrototype.WatchdogInterval != CyclePrototype.WatchdogInterval
                || driverPrototype.AuthenticationMode != CyclePrototype.AuthenticationMode
                || driverPrototype.Username != CyclePrototype.Username
                || driverPrototype.Password != CyclePrototype.Password
                || driverPrototype.SecurityCertificate?.Certificate?.Thumbprint != CyclePrototype.SecurityCertificate?.Certificate?.Thumbprint
                || driverPrototype.SecurityPolicy != CyclePrototype.SecurityPolicy
                || driverPrototype.SecurityPolicyMode != CyclePrototype.SecurityPolicyMode)
                throw new MonCommunicationException(false) {IsIntent = true};
        }

        protected override async Task<MonOpcUaClientDriver> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            // Endpoint discovery is bounded by the ConnectionTimeout setting and by the
            // cancellation token.
            var endpoints = await MonOpcUaClientUtils.DiscoverEndpointsAsync(CyclePrototype.EndpointUrl, CyclePrototype.ConnectionTimeout, cancellationToken)
                .ConfigureAwait(false);

            string securityPolicyUri = MonOpcUaClientUtils.GetSecurityPolicyUri(CyclePrototype.SecurityPolicy);
            var securityPolicyMode = MonOpcUaClientUtils.ConvertSecurityPolicyMode(CyclePrototype.SecurityPolicyMode);
            // When several endpoints match both the policy URI and the security mode, the first
            // one returned by discovery is used.
            var selectedEndpoint = endpoints.FirstOrDefault(x => x.SecurityPolicyUri == securityPolicyUri
                                                                 && x.SecurityMode == securityPolicyMode);
            if (selectedEndpoint == null)
            {
                // No matching endpoint means no session can be created, so connecting fails with a
                // ServiceResultException that carries the resource message.
                throw new ServiceResultException(0x80550000u, Resources.Error_MonOpcUaClientRuntimeDevice_ThrowOrConnectCore_Requested_endpoint_is_not_found_on_the_server);
            }

            MonOpcUaClientCertificateValidator validator =
                new MonOpcUaClientCertificateValidator(Owner);

            ApplicationConfiguration config = MonOpcUaClientUtils.GetConfiguration(CyclePrototype, _defaultCertificate, validator);

            // The session timeout setting is scaled by 1000 for the request; for example, 60
            // becomes 60000.
            uint expectedSessionTimeout = (uint) (CyclePrototype.SessionTimeout*1000);
            IUserIdentity identity;
            switch (CyclePrototype.AuthenticationMode)
            {
                case MonOpcUaClientAuthMode.Anonymous:
                {
                    // A null identity is passed to Session.Create for anonymous login.
                    identity = null;
                    break;
                }

                case MonOpcUaClientAuthMode.Username:
                {
                    // A null password is replaced with an empty string; the username is passed as
                    // it is.
                    identity = new UserIdentity(CyclePrototype.Username, CyclePrototype.Password ?? string.Empty);
                    break;
                }

                default:
                    // Any authentication mode other than Anonymous or Username aborts the
                    // connection attempt.
                    throw new ArgumentOutOfRangeException();
            }
            // The arguments are: do not update the endpoint before connecting, the fixed
            // application name as session name, the scaled timeout, the chosen identity, and no
            // preferred locales.
            var session = await Session.Create(config, new ConfiguredEndpoint(null, selectedEndpoint, EndpointConfiguration.Create(config)),
                false, MonOpcUaClientUtils.OPC_UA_CLIENT_APPLICATION_NAME, expectedSessionTimeout, identity, null)
                .ConfigureAwait(false);
            // WatchdogInterval is applied as the keep-alive interval without the 1000 scaling used
            // for the session timeout.
            session.KeepAliveInterval = CyclePrototype.WatchdogInterval;

            // The server may revise the requested timeout. A difference only logs a warning and
            // the connection still proceeds; for example, requesting 60000 and receiving 30000
            // logs both numbers.
            if (Math.Abs(session.SessionTimeout - expectedSessionTimeout) > 0.0001)
            {
                var warnMessage =
                    string.Format(Resources.Warn_MonOpcUaClientRuntimeDevice_OpenConnectionHandler_Session_timeout_revised_by_the_OPC_UA_server, expectedSessionTimeout, (ulong) session.SessionTimeout);
                Owner.Log(warnMessage, Briretec.Common.Utils.MonLogEventType.Warning);
            }

            Owner.Log("Session was created successfully", Briretec.Common.Utils.MonLogEventType.Approve);

            // Owner is cast through object to the concrete primary device type; an owner of any
            // other type makes this cast throw.
            return new MonOpcUaClientDriver(CyclePrototype, (MonRuntimeOpcUaClientPrimaryDevice) (object) Owner, session);
        }

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
            // Reconnects the session held by the current driver, then reports the channel as
            // communicating again.
            CurrentDriver().Reconnect();
            Owner.DiagnosticService.SetCommunicationState(true);
        }

        protected override async Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            // Disposes the current driver's session and passes the cancellation token along.
            await CurrentDriver().DisposeSessionAsync(true, cancellationToken).ConfigureAwait(false);
        }

        protected override bool ShouldBeUncertainAfterConnection => true;

        public void PrototypeChanged(IMonServerContext context, IMonOpcUaClientPrimaryDevicePrototype old, IMonOpcUaClientPrimaryDevicePrototype @new)
        {
            // Only the first call fetches the certificate; later prototype changes keep the cached
            // one.
            if (_defaultCertificate == null)
                _defaultCertificate = context.GetOwnCertificate();
        }
    }
}
