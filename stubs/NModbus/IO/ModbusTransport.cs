// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// Request/response exchange shared by the framings: sends the request, reads the answer,
    /// turns an exception response into a SlaveException and checks that the answer belongs to the
    /// request. A timed-out exchange is repeated Retries times.
    /// </summary>
    public abstract class ModbusTransport : IModbusTransport
    {
        protected ModbusTransport(IStreamResource streamResource)
        {
            StreamResource = streamResource ?? throw new ArgumentNullException(nameof(streamResource));
        }

        public IStreamResource StreamResource { get; }

        public int Retries { get; set; } = 3;

        public async Task<T> UnicastMessageAsync<T>(IModbusMessage message, CancellationToken cancellationToken)
            where T : IModbusMessage, new()
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    await WriteMessageAsync(message, cancellationToken).ConfigureAwait(false);

                    while (true)
                    {
                        var frame = await ReadResponseFrameAsync(message, cancellationToken).ConfigureAwait(false);
                        if (!AcceptResponse(message, frame, out var transactionId))
                            continue;

                        if (frame.Length < 2)
                            throw new IOException("The response holds no function code.");

                        if (frame[1] > 0x80)
                        {
                            var exceptionResponse = new SlaveExceptionResponse();
                            exceptionResponse.Initialize(frame);
                            exceptionResponse.TransactionId = transactionId;
                            throw new SlaveException(exceptionResponse);
                        }

                        var response = new T();
                        response.Initialize(frame);
                        response.TransactionId = transactionId;

                        if (response.FunctionCode != message.FunctionCode)
                            throw new IOException($"Received response with unexpected Function Code. Expected {message.FunctionCode}, received {response.FunctionCode}.");
                        if (response.SlaveAddress != message.SlaveAddress)
                            throw new IOException($"Response slave address does not match request. Expected {message.SlaveAddress}, received {response.SlaveAddress}.");

                        return response;
                    }
                }
                catch (TimeoutException) when (attempt < Retries)
                {
                    StreamResource.DiscardInBuffer();
                }
            }
        }

        /// <summary>
        /// Sends the request in this framing.
        /// </summary>
        protected abstract Task WriteMessageAsync(IModbusMessage message, CancellationToken cancellationToken);

        /// <summary>
        /// Reads one response and returns it as a frame that starts with the slave address, without
        /// header or checksum.
        /// </summary>
        protected abstract Task<byte[]> ReadResponseFrameAsync(IModbusMessage request, CancellationToken cancellationToken);

        /// <summary>
        /// False drops the frame as a late answer to an earlier request, and the next one is read.
        /// </summary>
        protected virtual bool AcceptResponse(IModbusMessage request, byte[] frame, out ushort transactionId)
        {
            transactionId = request.TransactionId;
            return true;
        }

        /// <summary>
        /// Reads exactly count bytes from the stream resource.
        /// </summary>
        protected async Task<byte[]> ReadExactlyAsync(int count, CancellationToken cancellationToken)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = await StreamResource.ReadAsync(buffer, read, count - read, cancellationToken).ConfigureAwait(false);
                if (n <= 0)
                    throw new IOException("The connection was closed while a Modbus response was read.");
                read += n;
            }

            return buffer;
        }

        public void Dispose()
        {
            StreamResource.Dispose();
        }
    }
}
