using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// The prototype of a subscription of an OPC UA client channel.
    /// </summary>
    public interface IMonOpcUaClientSubDevicePrototype : IMonOpcUaClientDevicePrototype, IMonSubDevicePrototype
    {
    }
}
