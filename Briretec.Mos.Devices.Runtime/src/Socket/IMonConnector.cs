using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// One open byte link to a device (a TCP or UDP socket, a serial port) that the protocol
    /// adapters send frames over and read frames from.
    /// </summary>
    public interface IMonConnector
    {
        /// <summary>
        /// Sends the first count bytes of data.
        /// </summary>
        Task SendAsync(byte[] data, int count, CancellationToken cancellationToken);

        /// <summary>
        /// Reads exactly count bytes into buffer at offset. With waitFirstByte set, false means that
        /// nothing arrived within the read timeout; otherwise a timeout throws TimeoutException.
        /// </summary>
        Task<bool> ReceiveAsync(bool waitFirstByte, byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        /// <summary>
        /// Reads one frame from startBytes to endBytes, both included, into buffer (bytes before
        /// the start are dropped), at most maxSize bytes. With waitFirstByte set, false means that
        /// nothing arrived within the read timeout.
        /// </summary>
        Task<bool> ReceiveAsync(bool waitFirstByte, byte[] startBytes, byte[] endBytes, List<byte> buffer, int maxSize, CancellationToken cancellationToken);

        /// <summary>
        /// Drops whatever was received and not read yet; never throws.
        /// </summary>
        void SilentFlushRecvBuffer();

        void Disconnect();

        int ReadTimeout { get; }

        int WriteTimeout { get; }
    }
}
