using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Errors;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// What the TCP, UDP and serial connectors share: exact-count and delimited-frame reads over
    /// the link's own partial read, each read bounded by the read timeout.
    /// </summary>
    public abstract class MonConnector : IMonConnector, IDisposable
    {
        protected MonConnector(int readTimeout, int writeTimeout)
        {
            ReadTimeout = readTimeout;
            WriteTimeout = writeTimeout;
        }

        /// <summary>
        /// Reads at least one and at most count bytes; 0 when the link was closed.
        /// </summary>
        protected abstract Task<int> ReadSomeAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        public abstract Task SendAsync(byte[] data, int count, CancellationToken cancellationToken);

        public abstract void SilentFlushRecvBuffer();

        public abstract void Disconnect();

        public async Task<bool> ReceiveAsync(bool waitFirstByte, byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var read = 0;
            while (read < count)
            {
                int n;
                try
                {
                    n = await WithTimeoutAsync(ReadTimeout, t => ReadSomeAsync(buffer, offset + read, count - read, t), cancellationToken).ConfigureAwait(false);
                }
                catch (TimeoutException) when (waitFirstByte && read == 0)
                {
                    return false;
                }

                if (n == 0)
                    throw new IOException("The connection was closed by the remote side.");
                read += n;
            }

            return true;
        }

        public async Task<bool> ReceiveAsync(bool waitFirstByte, byte[] startBytes, byte[] endBytes, List<byte> buffer, int maxSize, CancellationToken cancellationToken)
        {
            buffer.Clear();
            var one = new byte[1];

            // Bytes before the start sequence belong to no frame and are dropped.
            var matched = 0;
            var first = true;
            while (matched < startBytes.Length)
            {
                if (!await ReceiveAsync(waitFirstByte && first, one, 0, 1, cancellationToken).ConfigureAwait(false))
                    return false;
                first = false;
                if (one[0] == startBytes[matched])
                    matched++;
                else
                    matched = one[0] == startBytes[0] ? 1 : 0;
            }

            buffer.AddRange(startBytes);
            while (!EndsWith(buffer, endBytes))
            {
                if (buffer.Count >= maxSize)
                    throw new MonUnexpectedMessageException($"Frame is longer than {maxSize} bytes.");
                await ReceiveAsync(false, one, 0, 1, cancellationToken).ConfigureAwait(false);
                buffer.Add(one[0]);
            }

            return true;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public int ReadTimeout { get; }

        public int WriteTimeout { get; }

        /// <summary>
        /// Runs one read or write that gives up after timeout milliseconds (none when 0 or less)
        /// with a TimeoutException.
        /// </summary>
        protected static async Task<T> WithTimeoutAsync<T>(int timeout, Func<CancellationToken, Task<T>> action, CancellationToken cancellationToken)
        {
            if (timeout <= 0)
                return await action(cancellationToken).ConfigureAwait(false);

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout);
            try
            {
                return await action(cts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException();
            }
        }

        private static bool EndsWith(List<byte> buffer, byte[] end)
        {
            if (buffer.Count < end.Length)
                return false;
            for (var i = 0; i < end.Length; i++)
            {
                if (buffer[buffer.Count - end.Length + i] != end[i])
                    return false;
            }

            return true;
        }
    }
}
