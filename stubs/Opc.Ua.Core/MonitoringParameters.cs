// Plain in-process stand-in for the OPC UA stack: the requested settings of a monitored item.
namespace Opc.Ua
{
    public class MonitoringParameters
    {
        public uint ClientHandle { get; set; }

        public double SamplingInterval { get; set; }

        /// <summary>Holds a MonitoringFilter, or null.</summary>
        public ExtensionObject Filter { get; set; }

        public uint QueueSize { get; set; }

        public bool DiscardOldest { get; set; } = true;
    }
}
