// Plain in-process stand-in for the OPC UA stack: which timestamps a read or a monitored item returns.
namespace Opc.Ua
{
    public enum TimestampsToReturn
    {
        Source = 0,
        Server = 1,
        Both = 2,
        Neither = 3
    }
}
