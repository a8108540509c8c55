// Plain in-process stand-in for the OPC UA server library: why a session event is raised.
namespace Opc.Ua.Server
{
    public enum SessionEventReason
    {
        Created,
        Activated,
        Impersonating,
        Closing
    }
}
