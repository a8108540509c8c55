// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// Common part of the serial framings (RTU, ASCII): a checksum after every frame.
    /// </summary>
    public abstract class ModbusSerialTransport : ModbusTransport, IModbusSerialTransport
    {
        protected ModbusSerialTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        /// <summary>
        /// When set (the default), the checksum of every response is checked.
        /// </summary>
        public bool CheckFrame { get; set; } = true;

        public void DiscardInBuffer()
        {
            StreamResource.DiscardInBuffer();
        }

        public abstract bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame);

        /// <summary>
        /// Reads one answer and drops it.
        /// </summary>
        public async Task IgnoreResponse(CancellationToken cancellationToken)
        {
            await ReadResponseFrameAsync(null, cancellationToken).ConfigureAwait(false);
        }
    }
}
