using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.OpcUaClient.Runtime
{
    /// <summary>
    /// The runtime of a further subscription of an OPC UA client channel.
    /// </summary>
    public interface IMonRuntimeOpcUaClientSubscriptionDevice : IMonRuntimeOpcUaClientDeviceBase, IMonRuntimeSubDevice
    {
    }
}
