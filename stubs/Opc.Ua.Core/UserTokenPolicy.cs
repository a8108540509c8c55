// Plain in-process stand-in for the OPC UA stack: a kind of user identity an endpoint accepts.
namespace Opc.Ua
{
    public class UserTokenPolicy
    {
        public string PolicyId { get; set; }

        public UserTokenType TokenType { get; set; }

        public string SecurityPolicyUri { get; set; }
    }
}
