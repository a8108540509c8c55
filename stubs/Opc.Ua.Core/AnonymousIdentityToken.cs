// Plain in-process stand-in for the OPC UA stack: the token of an anonymous user.
namespace Opc.Ua
{
    public class AnonymousIdentityToken : UserIdentityToken
    {

    }
}
