/*
 * Defines the contract that framing layers implement. TakeAsync returns a result whose IsCompleted
 * tells whether Message holds a received frame. PutAsync sends a message, and Connector exposes
 * the underlying transport so callers can flush it.
 */
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusMessageRecvResult
    {
        public MonModbusMessageRecvResult(bool isCompleted, MonModbusIncomingMessage message)
        {
            IsCompleted = isCompleted;
            Message = message;
        }

        public bool IsCompleted { get; }
        public MonModbusIncomingMessage Message { get; }
    }

    public abstract class MonModbusMessageAdapter
    {
        #region constants

        /// <summary>
        /// Byte positions of the slave id and function code in a decoded frame, matching how the
        /// ASCII adapter reads response[0] and response[1].
        /// </summary>
        public const int MESSAGE_FRAME_SLAVE_ID_START_INDEX = 0;
        public const int MESSAGE_FRAME_FUNCTION_CODE_START_INDEX = 1;

        /// <summary>
        /// The same three-byte minimum the ASCII adapter checks: slave id, function code and LRC.
        /// </summary>
        public const int MIN_REQUEST_FRAME_SIZE = 3;

        #endregion

        #region virtual functions

        public abstract Task<MonModbusMessageRecvResult> TakeAsync(bool waitFirstByte, CancellationToken cancellationToken);
        public abstract Task PutAsync(IModbusMessage message, CancellationToken cancellationToken);

        #endregion

        #region properties

        public abstract IMonConnector Connector { get; }

        #endregion
    }
}
