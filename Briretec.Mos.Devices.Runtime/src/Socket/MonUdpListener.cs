using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// A UDP socket bound to a local port: every datagram that arrives goes to the handler with its
    /// sender; what the handler returns (if anything) is sent back to the sender.
    /// </summary>
    public sealed class MonUdpListener : IDisposable
    {
        private const int MAX_DATAGRAM_SIZE = 65536;

        private readonly System.Net.Sockets.Socket _socket;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public MonUdpListener(int port, Func<byte[], int, IPEndPoint, byte[]> handler)
        {
            _socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.Bind(new IPEndPoint(IPAddress.Any, port));
            Task.Run(() => ReceiveLoopAsync(handler));
        }

        private async Task ReceiveLoopAsync(Func<byte[], int, IPEndPoint, byte[]> handler)
        {
            var buffer = new byte[MAX_DATAGRAM_SIZE];
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    var result = await _socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), _stop.Token).ConfigureAwait(false);
                    var sender = (IPEndPoint) result.RemoteEndPoint;
                    var answer = handler(buffer, result.ReceivedBytes, sender);
                    if (answer != null)
                        await _socket.SendToAsync(answer, SocketFlags.None, sender, _stop.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (Exception)
                {
                    // A datagram that can't be handled is dropped; the listener keeps receiving.
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _socket.Dispose();
        }
    }
}
