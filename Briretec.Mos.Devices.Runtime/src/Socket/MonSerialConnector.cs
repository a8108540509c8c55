using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// An open serial port.
    /// </summary>
    public sealed class MonSerialConnector : MonConnector
    {
        private readonly SerialPort _port;

        private MonSerialConnector(SerialPort port, int timeout) : base(timeout, timeout)
        {
            _port = port;
        }

        /// <summary>
        /// Opens comId with the given line settings; reads and writes give up after timeout
        /// milliseconds.
        /// </summary>
        public static MonSerialConnector CreateSerialConnection(string comId, int baudRate, Parity parity, int numberOfDataBits, StopBits stopBits, int timeout)
        {
            var port = new SerialPort(comId, baudRate, parity, numberOfDataBits, stopBits);
            if (timeout > 0)
            {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }

            port.Open();
            return new MonSerialConnector(port, timeout);
        }

        protected override Task<int> ReadSomeAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            // The port's own read timeout ends a read that gets nothing (TimeoutException).
            return Task.Run(() => _port.Read(buffer, offset, count), cancellationToken);
        }

        public override Task SendAsync(byte[] data, int count, CancellationToken cancellationToken)
        {
            return Task.Run(() => _port.Write(data, 0, count), cancellationToken);
        }

        public override void SilentFlushRecvBuffer()
        {
            try
            {
                _port.DiscardInBuffer();
            }
            catch
            {
                // Flushing is best effort; a closed port shows on the next read or write.
            }
        }

        public override void Disconnect()
        {
            _port.Close();
        }
    }
}
