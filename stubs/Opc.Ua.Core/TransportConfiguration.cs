// Plain in-process stand-in for the OPC UA stack: a transport binding of an application.
namespace Opc.Ua
{
    public class TransportConfiguration
    {
    }
}
