using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// The prototype of an OPC UA client device.
    /// </summary>
    public interface IMonOpcUaClientDevicePrototype : IMonCapacityDevicePrototype, IMonCommonOpcUaClientDevice
    {
    }
}
