// Plain in-process stand-in for the OPC UA client library: handles the keep-alives of a session.
namespace Opc.Ua.Client
{
    public delegate void KeepAliveEventHandler(Session session, KeepAliveEventArgs e);
}
