// Plain in-process stand-in for the OPC UA server library: the identity token a session is activated
// with and the policy it matched; a handler may set the identity to use or an error.
namespace Opc.Ua.Server
{
    public class ImpersonateEventArgs
    {
        public ImpersonateEventArgs(UserIdentityToken newIdentity, UserTokenPolicy userTokenPolicy,
            EndpointDescription endpointDescription = null)
        {
            NewIdentity = newIdentity;
            UserTokenPolicy = userTokenPolicy;
            EndpointDescription = endpointDescription;
        }

        public UserIdentityToken NewIdentity { get; }

        public UserTokenPolicy UserTokenPolicy { get; }

        public EndpointDescription EndpointDescription { get; }

        /// <summary>The identity the session gets; when left null, one made from the token.</summary>
        public IUserIdentity Identity { get; set; }

        public ServiceResult IdentityValidationError { get; set; }
    }
}
