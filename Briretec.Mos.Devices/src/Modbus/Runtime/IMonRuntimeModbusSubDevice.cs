using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Modbus.Runtime
{
    /// <summary>
    /// The runtime of a Modbus sub-device; it runs in the loop of its channel.
    /// </summary>
    public interface IMonRuntimeModbusSubDevice : IMonRuntimeSubDevice
    {
    }
}
