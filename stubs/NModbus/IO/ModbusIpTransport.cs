// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// Modbus TCP (and UDP) framing: a 7-byte MBAP header (transaction id, protocol 0, length, unit
    /// id) before the PDU, no checksum.
    /// </summary>
    public class ModbusIpTransport : ModbusTransport
    {
        private int _transactionId;

        public ModbusIpTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        /// <summary>
        /// An answer whose transaction id lies this many or fewer ids before the request's is taken
        /// for a late answer to an earlier request and skipped; 0 skips none.
        /// </summary>
        public uint RetryOnOldResponseThreshold { get; set; }

        /// <summary>
        /// The MBAP header of a message: transaction id, protocol id 0, the count of the bytes that
        /// follow (unit id and PDU), and the unit id.
        /// </summary>
        public static byte[] GetMbapHeader(IModbusMessage message)
        {
            var pduLength = message.ProtocolDataUnit.Length;
            var length = pduLength + 1;
            return new[]
            {
                (byte)(message.TransactionId >> 8), (byte)message.TransactionId,
                (byte)0, (byte)0,
                (byte)(length >> 8), (byte)length,
                message.SlaveAddress
            };
        }

        protected override async Task WriteMessageAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            message.TransactionId = (ushort)Interlocked.Increment(ref _transactionId);
            var header = GetMbapHeader(message);
            var pdu = message.ProtocolDataUnit;
            var frame = new byte[header.Length + pdu.Length];
            Buffer.BlockCopy(header, 0, frame, 0, header.Length);
            Buffer.BlockCopy(pdu, 0, frame, header.Length, pdu.Length);

            await StreamResource.WriteAsync(frame, 0, frame.Length, cancellationToken).ConfigureAwait(false);
        }

        private ushort _lastTransactionId;

        protected override async Task<byte[]> ReadResponseFrameAsync(IModbusMessage request, CancellationToken cancellationToken)
        {
            var header = await ReadExactlyAsync(6, cancellationToken).ConfigureAwait(false);
            _lastTransactionId = (ushort)((header[0] << 8) | header[1]);
            var protocolId = (header[2] << 8) | header[3];
            var length = (header[4] << 8) | header[5];
            if (protocolId != 0)
                throw new IOException($"Modbus TCP response has protocol id {protocolId}, expected 0.");
            if (length < 2)
                throw new IOException($"Modbus TCP response announces {length} bytes, at least 2 are needed.");

            return await ReadExactlyAsync(length, cancellationToken).ConfigureAwait(false);
        }

        protected override bool AcceptResponse(IModbusMessage request, byte[] frame, out ushort transactionId)
        {
            transactionId = _lastTransactionId;
            if (transactionId == request.TransactionId)
                return true;

            if (transactionId < request.TransactionId && request.TransactionId - transactionId <= RetryOnOldResponseThreshold)
                return false;

            throw new IOException($"Response was not of expected transaction ID. Expected {request.TransactionId}, received {transactionId}.");
        }
    }
}
