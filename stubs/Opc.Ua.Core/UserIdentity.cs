// Plain in-process stand-in for the OPC UA stack: a user identity made from an anonymous or a
// user-name token.
using System;

namespace Opc.Ua
{
    public class UserIdentity : IUserIdentity
    {
        private readonly UserIdentityToken _token;

        /// <summary>An anonymous user.</summary>
        public UserIdentity() : this(new AnonymousIdentityToken())
        {
        }

        public UserIdentity(string username, string password)
            : this(new UserNameIdentityToken { UserName = username, DecryptedPassword = password })
        {
        }

        public UserIdentity(UserIdentityToken token)
        {
            _token = token ?? throw new ArgumentNullException(nameof(token));
        }

        public string DisplayName => _token is UserNameIdentityToken user ? user.UserName : "Anonymous";

        public UserTokenType TokenType
        {
            get
            {
                switch (_token)
                {
                    case UserNameIdentityToken _: return UserTokenType.UserName;
                    case AnonymousIdentityToken _: return UserTokenType.Anonymous;
                    default: return UserTokenType.IssuedToken;
                }
            }
        }

        public UserIdentityToken GetIdentityToken() => _token;

        public override string ToString() => DisplayName;
    }
}
