// Plain in-process stand-in for the OPC UA stack: the value changes a publish delivers.
namespace Opc.Ua
{
    public class DataChangeNotification : IEncodeable
    {
        public MonitoredItemNotificationCollection MonitoredItems { get; set; } = new MonitoredItemNotificationCollection();
    }
}
