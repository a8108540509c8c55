// Plain in-process stand-in for the OPC UA server library: the session events of a server.
namespace Opc.Ua.Server
{
    public interface ISessionManager
    {
        event SessionEventHandler SessionCreated;

        event SessionEventHandler SessionClosing;

        event ImpersonateEventHandler ImpersonateUser;
    }
}
