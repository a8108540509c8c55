// Plain in-process stand-in for the OPC UA stack: a list of MonitoredItemNotification values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class MonitoredItemNotificationCollection : List<MonitoredItemNotification>
    {
        public MonitoredItemNotificationCollection()
        {
        }

        public MonitoredItemNotificationCollection(int capacity) : base(capacity)
        {
        }

        public MonitoredItemNotificationCollection(IEnumerable<MonitoredItemNotification> collection) : base(collection)
        {
        }
    }
}
