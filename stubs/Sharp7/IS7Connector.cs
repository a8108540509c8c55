// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in part 007 (S7).
using System.Threading;
using System.Threading.Tasks;

namespace Sharp7
{
    /// <summary>
    /// The connected TCP channel the client talks over. Part 007 hands S7Client its TCP connector;
    /// these are the members of that connector the client needs (the ones part 007's Modbus code
    /// calls on it too).
    /// </summary>
    public interface IS7Connector
    {
        Task SendAsync(byte[] data, int count, CancellationToken cancellationToken);

        /// <summary>
        /// Reads exactly count bytes into buffer at offset; false when nothing arrived.
        /// </summary>
        Task<bool> ReceiveAsync(bool waitFirstByte, byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        void Disconnect();
    }
}
