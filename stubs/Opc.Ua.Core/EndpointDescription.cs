// Plain in-process stand-in for the OPC UA stack: an endpoint of a server: URL, security and accepted user tokens.
namespace Opc.Ua
{
    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }

        public ApplicationDescription Server { get; set; }

        public byte[] ServerCertificate { get; set; }

        public MessageSecurityMode SecurityMode { get; set; }

        public string SecurityPolicyUri { get; set; }

        public UserTokenPolicyCollection UserIdentityTokens { get; set; } = new UserTokenPolicyCollection();

        public string TransportProfileUri { get; set; }

        public byte SecurityLevel { get; set; }

        public override string ToString() => EndpointUrl + " [" + SecurityMode + ", " + SecurityPolicyUri + "]";
    }
}
