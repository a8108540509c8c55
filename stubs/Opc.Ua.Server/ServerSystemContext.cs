// Plain in-process stand-in for the OPC UA server library: the system context of a server; a copy
// made for a request carries its operation context (session, user, deadline).
using System;

namespace Opc.Ua.Server
{
    public class ServerSystemContext : SystemContext
    {
        public ServerSystemContext(IServerInternal server)
        {
            NamespaceUris = server?.NamespaceUris;
        }

        public ServerSystemContext(IServerInternal server, OperationContext context) : this(server)
        {
            OperationContext = context;
        }

        public OperationContext OperationContext { get; set; }

        public override IUserIdentity UserIdentity => OperationContext != null ? OperationContext.UserIdentity : base.UserIdentity;

        public DateTime OperationDeadline => OperationContext?.OperationDeadline ?? DateTime.MaxValue;

        /// <summary>A copy of this context for the operation.</summary>
        public ServerSystemContext Copy(OperationContext context)
        {
            var copy = (ServerSystemContext)MemberwiseClone();
            copy.OperationContext = context;
            return copy;
        }
    }
}
