/*
 * Wraps a Stream behind IMonBackgroundStream, forwarding reads, writes and disposal directly to
 * it.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    public class MonBasicBackgroundStream: IMonBackgroundStream
    {
        private readonly Stream _tcpStream;

        public MonBasicBackgroundStream([NotNull] Stream tcpStream)
        {
            // Rejecting null here lets the forwarding methods use the stream without checking it
            // again.
            _tcpStream = tcpStream ?? throw new ArgumentNullException(nameof(tcpStream));
        }
        
        public void Dispose()
        {
            // Disposing this wrapper also disposes the wrapped stream, so the caller gives up
            // ownership of it.
            _tcpStream?.Dispose();
        }

        public void BeginRead(byte[] buffer,
            int offset,
            int count,
            AsyncCallback callback,
            object state)
        {
            _tcpStream.BeginRead(buffer, offset, count, callback, state);
        }

        public int EndRead(IAsyncResult asyncResult)
        {
            return _tcpStream.EndRead(asyncResult);
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _tcpStream.ReadAsync(buffer, offset, count, cancellationToken);
        }

        /// <summary>
        /// ConfigureAwait(false) lets the continuation run without returning to the caller's
        /// synchronization context.
        /// </summary>
        public async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            await _tcpStream
                 .WriteAsync(buffer, offset, count, cancellationToken)
                 .ConfigureAwait(false);
        }

        public int WriteTimeout { get; set; }
    }
}
