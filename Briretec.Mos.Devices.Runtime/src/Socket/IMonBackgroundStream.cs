using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// The byte stream a connector reads and writes in the background (a socket's stream behind
    /// MonBasicBackgroundStream).
    /// </summary>
    public interface IMonBackgroundStream : IDisposable
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        int WriteTimeout { get; set; }
    }
}
