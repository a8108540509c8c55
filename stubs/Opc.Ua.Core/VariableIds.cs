// Plain in-process stand-in for the OPC UA stack: the node ids of the server status variables a
// client's keep-alive reads.
namespace Opc.Ua
{
    public static class VariableIds
    {
        public static readonly NodeId Server_ServerStatus = new NodeId(2256);
        public static readonly NodeId Server_ServerStatus_CurrentTime = new NodeId(2258);
        public static readonly NodeId Server_ServerStatus_State = new NodeId(2259);
    }
}
