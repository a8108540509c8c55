// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// Modbus ASCII framing: ':' then the frame and its LRC as hex digits, then CR LF.
    /// </summary>
    public class ModbusAsciiTransport : ModbusSerialTransport
    {
        public ModbusAsciiTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        public override bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame)
        {
            return messageFrame.Length > 0 &&
                   ModbusUtility.CalculateLrc(message.MessageFrame) == messageFrame[messageFrame.Length - 1];
        }

        protected override async Task WriteMessageAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            DiscardInBuffer();
            var frame = message.MessageFrame;
            var text = new List<byte>();
            text.AddRange(Encoding.ASCII.GetBytes(":"));
            text.AddRange(ModbusUtility.GetAsciiBytes(frame));
            text.AddRange(ModbusUtility.GetAsciiBytes(new[] { ModbusUtility.CalculateLrc(frame) }));
            text.AddRange(Encoding.ASCII.GetBytes("\r\n"));
            var data = text.ToArray();
            await StreamResource.WriteAsync(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<byte[]> ReadResponseFrameAsync(IModbusMessage request, CancellationToken cancellationToken)
        {
            var buffer = new List<byte>();
            if (!await StreamResource.ReadAsync(buffer, cancellationToken).ConfigureAwait(false))
                throw new IOException("No Modbus ASCII frame was received.");

            var line = Encoding.ASCII.GetString(buffer.ToArray()).Trim();
            if (line.StartsWith(":"))
                line = line.Substring(1);

            var bytes = ModbusUtility.HexToBytes(line);
            if (bytes.Length < 3)
                throw new IOException("Modbus ASCII frame must have a length of at least 3 bytes.");

            var frame = bytes.Take(bytes.Length - 1).ToArray();
            if (CheckFrame && ModbusUtility.CalculateLrc(frame) != bytes[bytes.Length - 1])
                throw new IOException("Checksums failed to match.");

            return frame;
        }
    }
}
