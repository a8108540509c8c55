// Plain in-process stand-in for the OPC UA server library: the identity token a session is activated
// with and the policy it matched; a handler rejects it by throwing.
namespace Opc.Ua.Server
{
    public class ImpersonateEventArgs
    {
        public ImpersonateEventArgs(UserIdentityToken newIdentity, UserTokenPolicy userTokenPolicy)
        {
            NewIdentity = newIdentity;
            UserTokenPolicy = userTokenPolicy;
        }

        public UserIdentityToken NewIdentity { get; }

        public UserTokenPolicy UserTokenPolicy { get; }
    }
}
