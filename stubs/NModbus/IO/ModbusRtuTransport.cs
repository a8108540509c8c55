// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// Modbus RTU framing: slave address, PDU, CRC-16 low byte first. The length of an answer is
    /// read off its first bytes by function code.
    /// </summary>
    public class ModbusRtuTransport : ModbusSerialTransport
    {
        public ModbusRtuTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        public override bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame)
        {
            var crc = ModbusUtility.CalculateCrc(message.MessageFrame);
            return messageFrame.Length >= 2 &&
                   crc[0] == messageFrame[messageFrame.Length - 2] &&
                   crc[1] == messageFrame[messageFrame.Length - 1];
        }

        protected override async Task WriteMessageAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            DiscardInBuffer();
            var frame = message.MessageFrame;
            var crc = ModbusUtility.CalculateCrc(frame);
            var data = frame.Concat(crc).ToArray();
            await StreamResource.WriteAsync(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<byte[]> ReadResponseFrameAsync(IModbusMessage request, CancellationToken cancellationToken)
        {
            var start = await ReadExactlyAsync(4, cancellationToken).ConfigureAwait(false);
            var remaining = ResponseBytesToRead(start);
            var end = await ReadExactlyAsync(remaining, cancellationToken).ConfigureAwait(false);
            var whole = start.Concat(end).ToArray();

            var crc = ModbusUtility.CalculateCrc(whole, 0, whole.Length - 2);
            if (CheckFrame && (crc[0] != whole[whole.Length - 2] || crc[1] != whole[whole.Length - 1]))
                throw new IOException("Checksums failed to match.");

            return whole.Take(whole.Length - 2).ToArray();
        }

        /// <summary>
        /// Bytes still to read after the first four of an answer (address, function, two bytes).
        /// </summary>
        private static int ResponseBytesToRead(byte[] start)
        {
            var functionCode = start[1];
            if (functionCode > 0x80)
                return 1;

            switch (functionCode)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 23:
                    return start[2] + 1;
                case 5:
                case 6:
                case 8:
                case 15:
                case 16:
                    return 4;
                case 22:
                    return 6;
                default:
                    throw new NotSupportedException($"Function code {functionCode} is not supported.");
            }
        }
    }
}
