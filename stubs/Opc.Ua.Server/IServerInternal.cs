// Plain in-process stand-in for the OPC UA server library: the running server as node managers see it.
namespace Opc.Ua.Server
{
    public interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }

        ServerSystemContext DefaultSystemContext { get; }

        ISessionManager SessionManager { get; }

        AggregateManager AggregateManager { get; }

        MasterNodeManager NodeManager { get; }
    }
}
