// Plain in-process stand-in for the OPC UA stack: which data changes a monitored item reports (trigger and deadband).
namespace Opc.Ua
{
    public class DataChangeFilter : MonitoringFilter
    {
        public DataChangeTrigger Trigger { get; set; } = DataChangeTrigger.StatusValue;

        /// <summary>A DeadbandType value.</summary>
        public uint DeadbandType { get; set; }

        public double DeadbandValue { get; set; }
    }
}
