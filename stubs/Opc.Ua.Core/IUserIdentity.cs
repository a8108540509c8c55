// Plain in-process stand-in for the OPC UA stack: the identity of a session's user.
namespace Opc.Ua
{
    public interface IUserIdentity
    {
        string DisplayName { get; }

        UserTokenType TokenType { get; }

        UserIdentityToken GetIdentityToken();
    }
}
