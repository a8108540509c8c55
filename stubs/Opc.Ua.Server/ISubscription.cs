// Plain in-process stand-in for the OPC UA server library: the subscription a monitored item reports to.
namespace Opc.Ua.Server
{
    public interface ISubscription
    {
        uint Id { get; }

        Session Session { get; }

        /// <summary>Told that the item has queued values to publish.</summary>
        void ItemNotificationsAvailable(IMonitoredItem monitoredItem);
    }
}
