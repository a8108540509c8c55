// Plain in-process stand-in for the OPC UA server library: creates, activates, validates and closes
// the sessions of a server and raises the session events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    internal sealed class SessionManager : ISessionManager
    {
        private readonly Dictionary<NodeId, Session> _sessions = new Dictionary<NodeId, Session>();
        private readonly object _lock = new object();
        private readonly ServerConfiguration _configuration;

        public SessionManager(ServerConfiguration configuration)
        {
            _configuration = configuration ?? new ServerConfiguration();
        }

        public event SessionEventHandler SessionCreated;

        public event SessionEventHandler SessionClosing;

        public event ImpersonateEventHandler ImpersonateUser;

        public Session CreateSession(EndpointDescription endpoint, string sessionName, double requestedSessionTimeout,
            out double revisedSessionTimeout)
        {
            revisedSessionTimeout = requestedSessionTimeout <= 0
                ? _configuration.MaxSessionTimeout
                : Math.Min(Math.Max(requestedSessionTimeout, _configuration.MinSessionTimeout), _configuration.MaxSessionTimeout);

            Session session;

            lock (_lock)
            {
                if (_configuration.MaxSessionCount > 0 && _sessions.Count >= _configuration.MaxSessionCount)
                {
                    throw new ServiceResultException(StatusCodes.BadTooManySessions);
                }

                session = new Session(new NodeId(Guid.NewGuid(), 0), sessionName, endpoint, revisedSessionTimeout,
                    _configuration.MaxMessageQueueSize);
                _sessions[session.AuthenticationToken] = session;
            }

            SessionCreated?.Invoke(session, SessionEventReason.Created);

            return session;
        }

        /// <summary>
        /// Matches the token with a user token policy of the session's endpoint, lets the
        /// ImpersonateUser handlers check it and gives the session its identity.
        /// </summary>
        public void ActivateSession(NodeId authenticationToken, UserIdentityToken identityToken)
        {
            var session = Find(authenticationToken);

            identityToken ??= new AnonymousIdentityToken();

            UserTokenType tokenType;

            switch (identityToken)
            {
                case AnonymousIdentityToken _: tokenType = UserTokenType.Anonymous; break;
                case UserNameIdentityToken _: tokenType = UserTokenType.UserName; break;
                default: throw new ServiceResultException(StatusCodes.BadIdentityTokenInvalid);
            }

            var policy = session.EndpointDescription?.UserIdentityTokens?.FirstOrDefault(x =>
                x.TokenType == tokenType && (string.IsNullOrEmpty(identityToken.PolicyId) || x.PolicyId == identityToken.PolicyId));

            if (policy == null)
            {
                throw new ServiceResultException(StatusCodes.BadIdentityTokenInvalid,
                    "The endpoint does not accept " + tokenType + " user tokens.");
            }

            var args = new ImpersonateEventArgs(identityToken, policy);

            try
            {
                ImpersonateUser?.Invoke(session, args);
            }
            catch (ServiceResultException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ServiceResultException(StatusCodes.BadIdentityTokenRejected, e);
            }

            session.Identity = new UserIdentity(identityToken);
            session.Activated = true;
            session.Touch();
        }

        /// <summary>The operation context of a request, or the error the session's state calls for.</summary>
        public OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            var session = Find(requestHeader?.AuthenticationToken);

            if (!session.Activated)
            {
                throw new ServiceResultException(StatusCodes.BadSessionNotActivated);
            }

            session.Touch();

            return new OperationContext(requestHeader, requestType, session);
        }

        public void CloseSession(NodeId authenticationToken)
        {
            Session session;

            lock (_lock)
            {
                if (authenticationToken == null || !_sessions.TryGetValue(authenticationToken, out session))
                {
                    throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
                }

                _sessions.Remove(authenticationToken);
            }

            Close(session);
        }

        /// <summary>Closes the sessions no request reached within their timeout.</summary>
        public void CloseExpiredSessions()
        {
            List<Session> expired;

            lock (_lock)
            {
                expired = _sessions.Values.Where(x => x.HasExpired).ToList();

                foreach (var session in expired)
                {
                    _sessions.Remove(session.AuthenticationToken);
                }
            }

            foreach (var session in expired)
            {
                Close(session);
            }
        }

        public void CloseAll()
        {
            List<Session> sessions;

            lock (_lock)
            {
                sessions = _sessions.Values.ToList();
                _sessions.Clear();
            }

            foreach (var session in sessions)
            {
                Close(session);
            }
        }

        private Session Find(NodeId authenticationToken)
        {
            lock (_lock)
            {
                if (authenticationToken != null && _sessions.TryGetValue(authenticationToken, out var session))
                {
                    return session;
                }
            }

            throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
        }

        private void Close(Session session)
        {
            try
            {
                SessionClosing?.Invoke(session, SessionEventReason.Closing);
            }
            finally
            {
                session.Close();
            }
        }
    }
}
