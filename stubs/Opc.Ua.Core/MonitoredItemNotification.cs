// Plain in-process stand-in for the OPC UA stack: one value change of one monitored item.
namespace Opc.Ua
{
    public class MonitoredItemNotification : IEncodeable
    {
        public uint ClientHandle { get; set; }

        public DataValue Value { get; set; }
    }
}
