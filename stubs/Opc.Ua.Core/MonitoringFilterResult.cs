// Plain in-process stand-in for the OPC UA stack: the revised filter settings of a monitored item.
namespace Opc.Ua
{
    public class MonitoringFilterResult : IEncodeable
    {

    }
}
