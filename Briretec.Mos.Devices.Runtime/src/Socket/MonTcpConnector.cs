using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Sharp7;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// A TCP link: either a connected socket (a master's link to a device, or a link a listener
    /// accepted) or a listener that accepts links. The S7 client talks over it too.
    /// </summary>
    public sealed class MonTcpConnector : MonConnector, IS7Connector
    {
        private readonly System.Net.Sockets.Socket _socket;
        private readonly IMonBackgroundStream _stream;
        private readonly TcpListener _listener;
        private readonly int _connectionTimeout;

        private MonTcpConnector(System.Net.Sockets.Socket socket, int requestTimeout) : base(requestTimeout, requestTimeout)
        {
            _socket = socket;
            _stream = new MonBasicBackgroundStream(new NetworkStream(socket, true)) { WriteTimeout = requestTimeout };
        }

        private MonTcpConnector(TcpListener listener, int connectionTimeout, int requestTimeout) : base(requestTimeout, requestTimeout)
        {
            _listener = listener;
            _connectionTimeout = connectionTimeout;
        }

        /// <summary>
        /// Connects to host:port within connectionTimeout milliseconds (TimeoutException else);
        /// reads and writes then give up after requestTimeout milliseconds.
        /// </summary>
        public static async Task<MonTcpConnector> ConnectAsync(string hostAddress, int port, int connectionTimeout, int requestTimeout,
            int? keepAliveIntervalSec, int? keepAliveRetryIntervalSec, CancellationToken cancellationToken)
        {
            var socket = await Task.Run(() => MonSocketExtensions.Connect(hostAddress, port, connectionTimeout), cancellationToken).ConfigureAwait(false);
            if (keepAliveIntervalSec != null)
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, keepAliveIntervalSec.Value);
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, keepAliveRetryIntervalSec ?? keepAliveIntervalSec.Value);
            }

            return new MonTcpConnector(socket, requestTimeout);
        }

        /// <summary>
        /// Listens on address:port; AcceptAsync hands out the links of the masters that connect.
        /// </summary>
        public static MonTcpConnector StartTcpListener(IPAddress address, int port, int connectionTimeout, int requestTimeout)
        {
            var listener = new TcpListener(address, port);
            listener.Start();
            return new MonTcpConnector(listener, connectionTimeout, requestTimeout);
        }

        /// <summary>
        /// Waits up to the connection timeout for a master to connect and returns its link, or null
        /// when none came.
        /// </summary>
        public async Task<IReadOnlyList<MonTcpConnector>> AcceptAsync(CancellationToken cancellationToken)
        {
            if (_listener == null)
                throw new InvalidOperationException("The connector is not a listener.");

            System.Net.Sockets.Socket socket;
            try
            {
                socket = await WithTimeoutAsync(_connectionTimeout, t => _listener.AcceptSocketAsync(t).AsTask(), cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                return null;
            }

            socket.NoDelay = true;
            return new[] { new MonTcpConnector(socket, ReadTimeout) };
        }

        protected override Task<int> ReadSomeAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _stream.ReadAsync(buffer, offset, count, cancellationToken);
        }

        public override async Task SendAsync(byte[] data, int count, CancellationToken cancellationToken)
        {
            await WithTimeoutAsync(_stream.WriteTimeout, async t =>
            {
                await _stream.WriteAsync(data, 0, count, t).ConfigureAwait(false);
                return count;
            }, cancellationToken).ConfigureAwait(false);
        }

        public override void SilentFlushRecvBuffer()
        {
            try
            {
                var scratch = new byte[256];
                while (_socket != null && _socket.Available > 0)
                    _socket.Receive(scratch, Math.Min(scratch.Length, _socket.Available), SocketFlags.None);
            }
            catch
            {
                // Flushing is best effort; a broken link shows on the next read or write.
            }
        }

        public override void Disconnect()
        {
            if (_listener != null)
            {
                _listener.Stop();
                return;
            }

            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
                // Already closed by the remote side.
            }
            catch (ObjectDisposedException)
            {
            }

            _stream.Dispose();
        }
    }
}
