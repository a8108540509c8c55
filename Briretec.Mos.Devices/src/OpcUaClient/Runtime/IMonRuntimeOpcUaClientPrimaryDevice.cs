using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.OpcUaClient.Runtime
{
    /// <summary>
    /// The runtime of an OPC UA client channel (the session).
    /// </summary>
    public interface IMonRuntimeOpcUaClientPrimaryDevice : IMonRuntimeOpcUaClientDeviceBase, IMonRuntimePrimaryDevice
    {
    }
}
