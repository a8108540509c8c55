// Plain in-process stand-in for the OPC UA stack: the identity a session is activated with.
namespace Opc.Ua
{
    public class UserIdentityToken : IEncodeable
    {
        public string PolicyId { get; set; }
    }
}
