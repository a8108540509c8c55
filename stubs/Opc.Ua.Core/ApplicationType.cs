// Plain in-process stand-in for the OPC UA stack: the kinds of OPC UA application.
namespace Opc.Ua
{
    public enum ApplicationType
    {
        Server = 0,
        Client = 1,
        ClientAndServer = 2,
        DiscoveryServer = 3
    }
}
