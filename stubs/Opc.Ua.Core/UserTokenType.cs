// Plain in-process stand-in for the OPC UA stack: the kinds of user identity token.
namespace Opc.Ua
{
    public enum UserTokenType
    {
        Anonymous = 0,
        UserName = 1,
        Certificate = 2,
        IssuedToken = 3
    }
}
