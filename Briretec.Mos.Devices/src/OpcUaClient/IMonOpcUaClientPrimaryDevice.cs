using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// An OPC UA client channel: the session to a server endpoint.
    /// </summary>
    public interface IMonOpcUaClientPrimaryDevice : IMonOpcUaClientDevice, IMonPrimaryDevice, IMonCommonOpcUaClientPrimaryDevice
    {
    }
}
