// Plain in-process stand-in for the OPC UA server library: checks the identity a session is activated
// with; throwing rejects it.
namespace Opc.Ua.Server
{
    public delegate void ImpersonateEventHandler(Session session, ImpersonateEventArgs args);
}
