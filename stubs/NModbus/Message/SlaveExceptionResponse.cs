// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Message
{
    /// <summary>
    /// A Modbus exception response: the function code with its high bit set and one exception code.
    /// </summary>
    public class SlaveExceptionResponse : ModbusMessage
    {
        public SlaveExceptionResponse()
        {
        }

        public SlaveExceptionResponse(byte slaveAddress, byte functionCode, byte exceptionCode)
            : base(slaveAddress, functionCode, new[] { exceptionCode })
        {
        }

        public byte SlaveExceptionCode => Data.Length > 0 ? Data[0] : (byte)0;

        public override string ToString()
        {
            string text;
            switch (SlaveExceptionCode)
            {
                case 1: text = "The function code received in the query is not an allowable action for the server."; break;
                case 2: text = "The data address received in the query is not an allowable address for the server."; break;
                case 3: text = "A value contained in the query data field is not an allowable value for the server."; break;
                case 4: text = "An unrecoverable error occurred while the server was attempting to perform the requested action."; break;
                case 5: text = "The server has accepted the request and is processing it."; break;
                case 6: text = "The server is engaged in processing a long-duration program command."; break;
                case 10: text = "The gateway could not allocate a path to the target device."; break;
                case 11: text = "No response was obtained from the target device behind the gateway."; break;
                default: text = "Unknown exception."; break;
            }

            return $"Function Code: {FunctionCode}{System.Environment.NewLine}Exception Code: {SlaveExceptionCode} - {text}";
        }
    }
}
