using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Modbus.Runtime
{
    /// <summary>
    /// The runtime of a Modbus serial channel.
    /// </summary>
    public interface IMonRuntimeModbusSerialDevice : IMonRuntimePrimaryDevice
    {
    }
}
