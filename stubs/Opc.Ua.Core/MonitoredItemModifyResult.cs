// Plain in-process stand-in for the OPC UA stack: the result of modifying a monitored item.
namespace Opc.Ua
{
    public class MonitoredItemModifyResult
    {
        public StatusCode StatusCode { get; set; }

        public double RevisedSamplingInterval { get; set; }

        public uint RevisedQueueSize { get; set; }
    }
}
