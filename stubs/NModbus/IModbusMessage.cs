// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// One Modbus message: the unit (slave) address, the function code and the data after it.
    /// MessageFrame is the serial frame without checksum; ProtocolDataUnit starts at the function code.
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        ushort TransactionId { get; set; }

        byte[] MessageFrame { get; }

        byte[] ProtocolDataUnit { get; }

        /// <summary>
        /// Reads the message from a frame that starts with the slave address and the function code.
        /// </summary>
        void Initialize(byte[] frame);
    }
}
