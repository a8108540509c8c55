// Plain in-process stand-in for the OPC UA server library: handles a session event.
namespace Opc.Ua.Server
{
    public delegate void SessionEventHandler(Session session, SessionEventReason reason);
}
