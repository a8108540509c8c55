// Plain in-process stand-in for the OPC UA client library: handles the notifications of a session.
namespace Opc.Ua.Client
{
    public delegate void NotificationEventHandler(Session session, NotificationEventArgs e);
}
