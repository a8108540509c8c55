/*
 * Read-only holder for one received Modbus frame: the function code and slave id read from it, the
 * decoded frame bytes that request parsing consumes, and a transaction id, which the ASCII adapter
 * sets to 0.
 */
using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusIncomingMessage
    {
        #region constructor/destructor

        public MonModbusIncomingMessage(byte functionCode, byte slaveId, [NotNull] byte[] data, ushort transactionId)
        {
            FunctionCode = functionCode;
            SlaveId = slaveId;
            Data = data ?? throw new ArgumentNullException(nameof(data));
            TransactionId = transactionId;
        }

        #endregion

        #region properties

        public byte FunctionCode { get; private set; }

        public byte SlaveId { get; private set; }

        public byte[] Data { get; private set; }

        public ushort TransactionId { get; private set; }

        #endregion
    }
}
