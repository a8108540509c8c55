using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// An OPC UA client device (a session or one of its subscriptions) with its subscription settings.
    /// </summary>
    public interface IMonOpcUaClientDevice : IMonCapacityDevice, IMonCommonOpcUaClientDevice
    {
    }
}
