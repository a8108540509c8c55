// Plain in-process stand-in for the OPC UA stack: new settings for a monitored item.
namespace Opc.Ua
{
    public class MonitoredItemModifyRequest
    {
        public uint MonitoredItemId { get; set; }

        public MonitoringParameters RequestedParameters { get; set; } = new MonitoringParameters();
    }
}
