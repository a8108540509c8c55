/*
 * Opens connector drivers and compares a driver's prototype with the current cycle prototype.
 * ConnectAsyncImpl picks a driver by connector type. Postgres receives the SSL validation callback
 * directly, Influx 2.x and REST share one HTTP socket handler that is created on first use, and
 * ODBC receives only the owner. Settings validation throws an intentional communication exception
 * when the host, port, SSL options or connection string differ. Release disposes the shared
 * handler, and reconnect, disconnect and post-connect state setting do nothing here.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.Runtime.Influx.Driver;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonConnectorChannelService<TDevice> : MonChannelService<MonDbConnectorDriverBase, TDevice>,
        IMonReleasingService, IMonSslChannelService
        where TDevice : IMonAbstractConnectorChannelPrototype
    {
        /// <summary>
        /// Created on the first Influx 2.x or REST connect and reused by later drivers of both
        /// types; Release disposes it.
        /// </summary>
        private SocketsHttpHandler _httpSocketHandler;

        public MonConnectorChannelService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        protected override Task<MonDbConnectorDriverBase> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            // Each branch returns an already completed task because the driver is constructed
            // synchronously.
            switch (CyclePrototype.ConnectorType)
            {
                case MonConnectorType.Postgres:
                    return Task.FromResult<MonDbConnectorDriverBase>(new MonPostgresDriver(Owner,
                        SslValidationCallback));
                case MonConnectorType.Influx2X:
                case MonConnectorType.Rest:
                    // The handler is created only once, so the certificate callback is attached
                    // once and later connects reuse that configuration.
                    if (_httpSocketHandler == null)
                    {
                        _httpSocketHandler = MonInfluxUtils.CreateSocketHandler();
                        _httpSocketHandler.SslOptions.RemoteCertificateValidationCallback = SslValidationCallback;
                    }

                    // Only Influx 2.x and REST reach this inner switch, so its default branch
                    // throws for any other value.
                    switch (CyclePrototype.ConnectorType)
                    {
                        case MonConnectorType.Influx2X:
                            return Task.FromResult<MonDbConnectorDriverBase>(
                                new MonInflux2XDriver(Owner, _httpSocketHandler));
                        case MonConnectorType.Rest:
                            return Task.FromResult<MonDbConnectorDriverBase>(
                                new MonRestDriver(Owner, _httpSocketHandler));
                        default:
                            throw new InvalidOperationException(
                                $"Bad connector type = {CyclePrototype.ConnectorType}");
                    }
                case MonConnectorType.Odbc:
                    // ODBC drivers get neither the shared handler nor the SSL callback.
                    return Task.FromResult<MonDbConnectorDriverBase>(new MonOdbcDriver(Owner));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void SetCommunicationStateAfterConnect(TDevice channel)
        {
        }

        /// <summary>
        /// Each check runs only when the driver prototype implements the interface. The cycle
        /// prototype is then hard-cast to the same interface, so it must implement that interface
        /// too, or an InvalidCastException is thrown.
        /// </summary>
        protected override void ThrowOrValidateChannelSettingsCore(TDevice driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // 1. если - IMonEndpointDriver, проверить host и port driverPrototype
            if (driverPrototype is IMonCommonEndpointDevice endpointDriverPrototype)
            {
                var endpointPrototype = (IMonCommonEndpointDevice) CyclePrototype;

                // Any host or port difference throws, for example a driver on port 5432 when the
                // channel now says 5433.
                if (endpointDriverPrototype.Host != endpointPrototype.Host ||
                    endpointDriverPrototype.Port != endpointPrototype.Port)
                    throw new MonCommunicationException(false) {IsIntent = true};
            }

            // 2. если - IMonSslDriver, проверить UseSsl, SslVerificationMode, SslCa...
            if (driverPrototype is IMonCommonSslDriver sslDriverPrototype)
            {
                var sslPrototype = (IMonCommonSslDriver) CyclePrototype;

                // The custom CA certificate is compared only when the driver's mode is Custom, and
                // the comparison is by reference. In other modes a different certificate object
                // does not cause a throw, because && binds tighter than ||.
                if (sslDriverPrototype.UseSsl != sslPrototype.UseSsl ||
                    sslDriverPrototype.SslVerificationMode != sslPrototype.SslVerificationMode ||
                    sslDriverPrototype.SslVerificationMode == MonSslVerificationMode.Custom &&
                    !ReferenceEquals(sslDriverPrototype.CustomCaCertificate, sslPrototype.CustomCaCertificate))
                    throw new MonCommunicationException(false) {IsIntent = true};
            }

            // 3. если - IMonCommonDatabaseChannel (Postgres или ...) - проверить ConnectionString
            if (driverPrototype is IMonCommonDatabaseChannel dbDriverPrototype)
            {
                var dbPrototype = (IMonCommonDatabaseChannel) CyclePrototype;

                // C# string inequality is ordinal, so a connection string that differs only in
                // letter case or spacing also throws.
                if (dbDriverPrototype.ConnectionString != dbPrototype.ConnectionString)
                    throw new MonCommunicationException(false) {IsIntent = true};
            }
        }

        protected override bool ShouldBeUncertainAfterConnection => false;

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
        }

        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// SilentDispose is called through ?., so nothing happens if no Influx 2.x or REST connect
        /// has occurred.
        /// </summary>
        public void Release()
        {
            _httpSocketHandler?.SilentDispose();
        }

        /// <summary>
        /// Raised on each certificate check with the validation result and the certificate.
        /// </summary>
        public event EventHandler<MonSslCallbackArgs> SslValidated;

        /// <summary>
        /// Reads the verification mode and custom CA from the owner's channel prototype on each
        /// call. It then notifies SslValidated subscribers before returning the result to the TLS
        /// handshake.
        /// </summary>
        private bool SslValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var driverPrototype = Owner.Gcs.ChannelPrototype<IMonTcpConnectorChannelPrototype>();

            var isValid = MonCertificateUtils.CertificateValidationCallback(driverPrototype.SslVerificationMode, certificate,
                driverPrototype.CustomCaCertificate);

            SslValidated?.Invoke(this, new MonSslCallbackArgs(isValid, certificate));

            return isValid;
        }
    }
}
