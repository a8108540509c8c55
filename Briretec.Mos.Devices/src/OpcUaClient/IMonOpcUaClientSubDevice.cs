using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// A further subscription of an OPC UA client channel.
    /// </summary>
    public interface IMonOpcUaClientSubDevice : IMonOpcUaClientDevice, IMonSubDevice
    {
    }
}
