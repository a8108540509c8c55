using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// The prototype of an OPC UA client channel.
    /// </summary>
    public interface IMonOpcUaClientPrimaryDevicePrototype : IMonOpcUaClientDevicePrototype, IMonPrimaryDevicePrototype, IMonCommonOpcUaClientPrimaryDevice
    {
    }
}
