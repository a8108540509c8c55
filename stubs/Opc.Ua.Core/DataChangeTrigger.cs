// Plain in-process stand-in for the OPC UA stack: what change of a value is reported by a monitored item.
namespace Opc.Ua
{
    public enum DataChangeTrigger
    {
        Status = 0,
        StatusValue = 1,
        StatusValueTimestamp = 2
    }
}
