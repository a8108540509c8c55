// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in Briretec.Mos.Devices.Runtime (S7).
using System.Threading;
using System.Threading.Tasks;

namespace Sharp7
{
    /// <summary>
    /// The connected TCP channel the client talks over. Briretec.Mos.Devices.Runtime hands S7Client its TCP connector;
    /// these are the members of that connector the client needs (the ones Briretec.Mos.Devices.Runtime's Modbus code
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
