using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Modbus.Runtime
{
    /// <summary>
    /// The runtime of a Modbus TCP channel.
    /// </summary>
    public interface IMonRuntimeModbusTcpDevice : IMonRuntimePrimaryDevice
    {
    }
}
