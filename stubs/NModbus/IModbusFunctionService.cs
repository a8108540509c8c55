// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Slave side of one function code: parses a request and answers it from a data store.
    /// </summary>
    public interface IModbusFunctionService
    {
        byte FunctionCode { get; }

        /// <summary>
        /// Parses a request frame that starts with the slave address (a trailing RTU checksum is ignored).
        /// </summary>
        IModbusMessage CreateRequest(byte[] frame);

        IModbusMessage HandleSlaveRequest(IModbusMessage request, ISlaveDataStore dataStore);

        /// <summary>
        /// Given the first 7 bytes of an RTU request, the count of the bytes that still follow
        /// (CRC included).
        /// </summary>
        int GetRtuRequestBytesToRead(byte[] frameStart);
    }
}
