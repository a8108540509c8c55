/*
 * Opens an IPv4 TCP connection with a bounded wait and returns the connected socket or throws
 * TimeoutException.
 */
using System;
using System.Net.Sockets;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    public static class MonSocketExtensions
    {
        /// <summary>
        /// Send and receive timeout, in milliseconds, for the returned socket.
        /// </summary>
        private const int BUFF_TIMEOUT = 100;

        public static System.Net.Sockets.Socket Connect(string host, int port, int timeoutMillis)
        {
            System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true,
                SendTimeout = BUFF_TIMEOUT,
                ReceiveTimeout = BUFF_TIMEOUT
            };
            var result = socket.BeginConnect(host, port, null, null);

            result.AsyncWaitHandle.WaitOne(timeoutMillis, true);
            // The result of the wait is not used; Connected decides, so a refused connection also
            // ends in TimeoutException after the socket is closed.
            if (socket.Connected)
            {
                socket.EndConnect(result);
            }
            else
            {
                socket.Close();
                throw new TimeoutException();
            }

            return socket;
        }
    }
}
