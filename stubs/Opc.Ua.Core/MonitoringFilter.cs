// Plain in-process stand-in for the OPC UA stack: the base of the filters of a monitored item.
namespace Opc.Ua
{
    public class MonitoringFilter : IEncodeable
    {

    }
}
