using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// A UDP socket bound to one remote endpoint. Byte reads are served from the last datagram
    /// received (so stream framings such as Modbus MBAP read over it too); ReceiveMessageAsync
    /// takes one whole datagram.
    /// </summary>
    public sealed class MonUpdConnector : MonConnector
    {
        private readonly System.Net.Sockets.Socket _socket;
        private readonly byte[] _datagram;
        private int _offset;
        private int _size;

        private MonUpdConnector(System.Net.Sockets.Socket socket, IPEndPoint binding, int requestTimeout, int bufferSize)
            : base(requestTimeout, requestTimeout)
        {
            _socket = socket;
            _datagram = new byte[bufferSize];
            Binding = binding;
        }

        /// <summary>
        /// Resolves hostAddress within connectionTimeout milliseconds and binds a UDP socket to
        /// hostAddress:port; reads give up after requestTimeout milliseconds; bufferSize is the
        /// largest datagram taken.
        /// </summary>
        public static async Task<MonUpdConnector> GetUdpClientAsync(string hostAddress, int port, int connectionTimeout, int requestTimeout,
            int bufferSize, CancellationToken cancellationToken)
        {
            if (!IPAddress.TryParse(hostAddress, out var address))
            {
                var addresses = await WithTimeoutAsync(connectionTimeout, t => Dns.GetHostAddressesAsync(hostAddress, t), cancellationToken).ConfigureAwait(false);
                address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.First();
            }

            var endPoint = new IPEndPoint(address, port);
            var socket = new System.Net.Sockets.Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(endPoint);
            return new MonUpdConnector(socket, endPoint, requestTimeout, bufferSize);
        }

        /// <summary>
        /// The remote endpoint the socket talks to.
        /// </summary>
        public IPEndPoint Binding { get; }

        /// <summary>
        /// Takes the next whole datagram. With waitFirstByte set, null means that none arrived
        /// within the read timeout; otherwise a timeout throws TimeoutException.
        /// </summary>
        public async Task<MonReceivedMessage> ReceiveMessageAsync(bool waitFirstByte, CancellationToken cancellationToken)
        {
            var data = new byte[_datagram.Length];
            int size;
            try
            {
                size = await WithTimeoutAsync(ReadTimeout, t => _socket.ReceiveAsync(data, SocketFlags.None, t).AsTask(), cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException) when (waitFirstByte)
            {
                return null;
            }

            return new MonReceivedMessage(data, size);
        }

        protected override async Task<int> ReadSomeAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (_offset >= _size)
            {
                _size = await _socket.ReceiveAsync(_datagram, SocketFlags.None, cancellationToken).ConfigureAwait(false);
                _offset = 0;
            }

            var n = Math.Min(count, _size - _offset);
            Buffer.BlockCopy(_datagram, _offset, buffer, offset, n);
            _offset += n;
            return n;
        }

        public override async Task SendAsync(byte[] data, int count, CancellationToken cancellationToken)
        {
            // A new request drops what is left of the last datagram.
            _offset = _size = 0;
            await _socket.SendAsync(new ArraySegment<byte>(data, 0, count), SocketFlags.None, cancellationToken).ConfigureAwait(false);
        }

        public override void SilentFlushRecvBuffer()
        {
            _offset = _size = 0;
            try
            {
                while (_socket.Available > 0)
                    _socket.Receive(_datagram);
            }
            catch
            {
                // Flushing is best effort; a broken link shows on the next read or write.
            }

            _offset = _size = 0;
        }

        public override void Disconnect()
        {
            _socket.Dispose();
        }
    }
}
