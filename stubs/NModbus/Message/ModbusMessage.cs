// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Message
{
    /// <summary>
    /// A Modbus message held as slave address, function code and the data bytes after the function
    /// code, so that any request or response of the Modbus application protocol fits in it.
    /// </summary>
    public class ModbusMessage : IModbusMessage
    {
        public ModbusMessage()
        {
            Data = Array.Empty<byte>();
        }

        public ModbusMessage(byte slaveAddress, byte functionCode, byte[] data)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            Data = data ?? Array.Empty<byte>();
        }

        public byte FunctionCode { get; set; }

        public byte SlaveAddress { get; set; }

        public ushort TransactionId { get; set; }

        /// <summary>
        /// The bytes after the function code.
        /// </summary>
        public byte[] Data { get; protected set; }

        public byte[] MessageFrame
        {
            get
            {
                var frame = new byte[Data.Length + 2];
                frame[0] = SlaveAddress;
                frame[1] = FunctionCode;
                Buffer.BlockCopy(Data, 0, frame, 2, Data.Length);
                return frame;
            }
        }

        public byte[] ProtocolDataUnit
        {
            get
            {
                var pdu = new byte[Data.Length + 1];
                pdu[0] = FunctionCode;
                Buffer.BlockCopy(Data, 0, pdu, 1, Data.Length);
                return pdu;
            }
        }

        public virtual void Initialize(byte[] frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));
            if (frame.Length < 2)
                throw new FormatException("A Modbus frame holds at least the slave address and the function code.");

            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            Data = new byte[frame.Length - 2];
            Buffer.BlockCopy(frame, 2, Data, 0, Data.Length);
        }

        /// <summary>
        /// Reads the big-endian 16-bit word at the given offset of Data.
        /// </summary>
        public ushort GetWord(int offset)
        {
            if (offset + 1 >= Data.Length)
                throw new FormatException($"The message of function {FunctionCode} is too short.");
            return (ushort)((Data[offset] << 8) | Data[offset + 1]);
        }

        public override string ToString()
        {
            return $"Function {FunctionCode}, slave {SlaveAddress}, {Data.Length} data bytes";
        }
    }
}
