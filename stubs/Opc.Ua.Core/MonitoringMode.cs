// Plain in-process stand-in for the OPC UA stack: the modes of a monitored item.
namespace Opc.Ua
{
    public enum MonitoringMode
    {
        Disabled = 0,
        Sampling = 1,
        Reporting = 2
    }
}
