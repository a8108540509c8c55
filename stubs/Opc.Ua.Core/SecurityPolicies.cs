// Plain in-process stand-in for the OPC UA stack: the security policy URIs. In-process no policy
// signs or encrypts anything; the URIs only pick endpoints.
namespace Opc.Ua
{
    public static class SecurityPolicies
    {
        public const string BaseUri = "http://opcfoundation.org/UA/SecurityPolicy#";
        public const string None = BaseUri + "None";
        public const string Basic128Rsa15 = BaseUri + "Basic128Rsa15";
        public const string Basic256 = BaseUri + "Basic256";
        public const string Basic256Sha256 = BaseUri + "Basic256Sha256";
    }
}
