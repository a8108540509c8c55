// Plain in-process stand-in for the OPC UA server library: a server that can also dial out to clients
// (reverse connect). In-process no connection is dialed, so it serves like a StandardServer.
namespace Opc.Ua.Server
{
    public class ReverseConnectServer : StandardServer
    {
    }
}
