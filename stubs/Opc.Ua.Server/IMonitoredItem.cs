// Plain in-process stand-in for the OPC UA server library: a monitored item of a subscription.
namespace Opc.Ua.Server
{
    public interface IMonitoredItem
    {
        uint Id { get; }

        uint ClientHandle { get; }

        INodeManager NodeManager { get; }

        object ManagerHandle { get; }

        MonitoringMode MonitoringMode { get; }
    }
}
