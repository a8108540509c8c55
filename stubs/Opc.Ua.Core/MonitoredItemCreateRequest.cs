// Plain in-process stand-in for the OPC UA stack: a monitored item to create.
namespace Opc.Ua
{
    public class MonitoredItemCreateRequest
    {
        public ReadValueId ItemToMonitor { get; set; } = new ReadValueId();

        public MonitoringMode MonitoringMode { get; set; } = MonitoringMode.Reporting;

        public MonitoringParameters RequestedParameters { get; set; } = new MonitoringParameters();

        internal bool Processed { get; set; }
    }
}
