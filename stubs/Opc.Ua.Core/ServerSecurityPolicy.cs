// Plain in-process stand-in for the OPC UA stack: a security mode and policy a server offers.
namespace Opc.Ua
{
    public class ServerSecurityPolicy
    {
        public MessageSecurityMode SecurityMode { get; set; }

        public string SecurityPolicyUri { get; set; }
    }
}
