// Plain in-process stand-in for the OPC UA stack: the token of a user name and password (kept in plain text in-process).
namespace Opc.Ua
{
    public class UserNameIdentityToken : UserIdentityToken
    {
        public string UserName { get; set; }

        public string DecryptedPassword { get; set; }
    }
}
