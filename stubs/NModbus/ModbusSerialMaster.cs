// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Master over a serial framing (RTU or ASCII); adds the diagnostics echo (function 8, sub-function 0).
    /// </summary>
    public class ModbusSerialMaster : ModbusMaster, IModbusSerialMaster
    {
        public ModbusSerialMaster(IModbusSerialTransport transport)
            : base(transport)
        {
            Transport = transport;
        }

        public new IModbusSerialTransport Transport { get; }

        public async Task<bool> ReturnQueryDataAsync(byte slaveAddress, ushort data, int interRequestDelay, CancellationToken cancellationToken)
        {
            var request = new ModbusMessage(slaveAddress, 8, Words(0, data));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            return response.Data.Length == 4 && response.GetWord(0) == 0 && response.GetWord(2) == data;
        }
    }
}
