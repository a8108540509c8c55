// Plain in-process stand-in for the OPC UA server library: the session, user, service and deadline of
// the request an operation runs for.
using System;

namespace Opc.Ua.Server
{
    public class OperationContext
    {
        internal OperationContext(RequestHeader requestHeader, RequestType requestType, Session session)
        {
            RequestType = requestType;
            Session = session;
            OperationDeadline = requestHeader != null && requestHeader.TimeoutHint > 0
                ? DateTime.UtcNow.AddMilliseconds(requestHeader.TimeoutHint)
                : DateTime.MaxValue;
        }

        public Session Session { get; }

        public IUserIdentity UserIdentity => Session?.EffectiveIdentity;

        public RequestType RequestType { get; }

        /// <summary>UTC time by which the client stops waiting; DateTime.MaxValue when it set no timeout.</summary>
        public DateTime OperationDeadline { get; }

        public DiagnosticsMasks DiagnosticsMask => DiagnosticsMasks.None;
    }
}
