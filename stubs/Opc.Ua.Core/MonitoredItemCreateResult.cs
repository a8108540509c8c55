// Plain in-process stand-in for the OPC UA stack: the result of creating a monitored item.
namespace Opc.Ua
{
    public class MonitoredItemCreateResult
    {
        public StatusCode StatusCode { get; set; }

        public uint MonitoredItemId { get; set; }

        public double RevisedSamplingInterval { get; set; }

        public uint RevisedQueueSize { get; set; }
    }
}
