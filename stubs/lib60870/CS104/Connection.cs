// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// The controlling station's IEC 104 link to one controlled station: TCP (optionally TLS)
    /// connect within t0, STARTDT/STOPDT, and ASDUs sent and received through the APCI session.
    /// </summary>
    public class Connection : Master
    {
        private readonly string _hostname;
        private readonly int _tcpPort;
        private readonly APCIParameters _apciParameters;
        private readonly ApplicationLayerParameters _alParameters;
        private TlsSecurityInformation _tlsSecurity;
        private MonASDUReceivedHandler _asduReceivedHandler;
        private object _asduReceivedParameter;
        private MonCS104ConnectionHandler _connectionHandler;
        private object _connectionParameter;
        private TcpClient _client;
        private ApciSession _session;

        public Connection(string hostname, int tcpPort, APCIParameters apciParameters, ApplicationLayerParameters alParameters)
        {
            _hostname = hostname ?? throw new ArgumentNullException(nameof(hostname));
            _tcpPort = tcpPort;
            _apciParameters = apciParameters?.Clone() ?? new APCIParameters();
            _alParameters = alParameters?.Clone() ?? new ApplicationLayerParameters();
        }

        /// <summary>
        /// The TCP connection is up.
        /// </summary>
        public bool IsConnected => _session != null && !_session.IsClosed;

        /// <summary>
        /// STARTDT is confirmed: ASDUs can be exchanged.
        /// </summary>
        public bool IsRunning => IsConnected && _session.DataTransferActive;

        public void SetTlsSecurity(TlsSecurityInformation securityInfo)
        {
            _tlsSecurity = securityInfo;
        }

        public void SetASDUReceivedHandler(MonASDUReceivedHandler handler, object parameter)
        {
            _asduReceivedHandler = handler;
            _asduReceivedParameter = parameter;
        }

        public void SetConnectionHandler(MonCS104ConnectionHandler handler, object parameter)
        {
            _connectionHandler = handler;
            _connectionParameter = parameter;
        }

        /// <summary>
        /// Opens the TCP (and TLS) connection; fails with ConnectFailed when t0 elapses first.
        /// STARTDT is sent separately with SendStartDT.
        /// </summary>
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            if (IsConnected)
                throw new ConnectionException("Already connected.");

            var client = new TcpClient { NoDelay = true };
            Stream stream;
            try
            {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeout.CancelAfter(TimeSpan.FromSeconds(Math.Max(1, _apciParameters.T0)));
                    try
                    {
                        await client.ConnectAsync(_hostname, _tcpPort, timeout.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                    {
                        throw new ConnectionException($"Connecting to {_hostname}:{_tcpPort} took longer than t0.");
                    }

                    stream = client.GetStream();
                    if (_tlsSecurity != null)
                    {
                        var ssl = new SslStream(stream, false, _tlsSecurity.CertificateValidationCallback);
                        var certificates = _tlsSecurity.OwnCertificate != null
                            ? new X509CertificateCollection { _tlsSecurity.OwnCertificate }
                            : new X509CertificateCollection();
                        await ssl.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
                        {
                            TargetHost = _hostname,
                            ClientCertificates = certificates,
                            EnabledSslProtocols = SslProtocols.None,
                            RemoteCertificateValidationCallback = _tlsSecurity.CertificateValidationCallback
                        }, timeout.Token).ConfigureAwait(false);
                        stream = ssl;
                    }
                }
            }
            catch (Exception)
            {
                client.Dispose();
                _connectionHandler?.Invoke(_connectionParameter, MonConnectionEvent.ConnectFailed);
                throw;
            }

            _client = client;
            var session = new ApciSession(stream, _apciParameters, _alParameters);
            session.AsduReceived = asdu => _asduReceivedHandler?.Invoke(_asduReceivedParameter, asdu);
            session.UFrameReceived = control =>
            {
                if (control == ApciSession.STARTDT_CON)
                    _connectionHandler?.Invoke(_connectionParameter, MonConnectionEvent.StartDTConReceived);
                else if (control == ApciSession.STOPDT_CON)
                    _connectionHandler?.Invoke(_connectionParameter, MonConnectionEvent.StopDTConReceived);
            };
            session.Closed = reason =>
            {
                _client?.Dispose();
                _connectionHandler?.Invoke(_connectionParameter, MonConnectionEvent.Closed);
            };
            _session = session;
            session.Start();
            _connectionHandler?.Invoke(_connectionParameter, MonConnectionEvent.Opened);
        }

        public void SendStartDT() => Session.SendU(ApciSession.STARTDT_ACT);

        public void SendStopDT() => Session.SendU(ApciSession.STOPDT_ACT);

        /// <summary>
        /// Queues the ASDU; it goes out while fewer than k sent I-frames are unacknowledged.
        /// </summary>
        public override void SendASDU(ASDU asdu)
        {
            if (!IsRunning)
                throw new ConnectionException(IsConnected ? "Data transfer is not started (STARTDT)." : "Not connected.");
            _session.EnqueueASDU(asdu);
        }

        public override ApplicationLayerParameters GetApplicationLayerParameters() => _alParameters;

        public ConnectionStatistics GetStatistics() => _session?.Statistics ?? new ConnectionStatistics();

        public void Close()
        {
            _session?.Close(null);
        }

        private ApciSession Session => IsConnected ? _session : throw new ConnectionException("Not connected.");
    }
}
