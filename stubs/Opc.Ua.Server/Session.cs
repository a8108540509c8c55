// Plain in-process stand-in for the OPC UA server library: a client session on the server, with its
// user identity and the queue of notification messages waiting for the client's publish calls.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Server
{
    public class Session
    {
        private readonly ConcurrentQueue<PublishResult> _messages = new ConcurrentQueue<PublishResult>();
        private readonly SemaphoreSlim _messageAvailable = new SemaphoreSlim(0);
        private readonly int _maxQueuedMessages;
        private long _lastContactTicks;
        private volatile bool _closed;

        internal Session(NodeId authenticationToken, string sessionName, EndpointDescription endpoint,
            double sessionTimeout, int maxQueuedMessages)
        {
            Id = new NodeId(Guid.NewGuid(), 1);
            AuthenticationToken = authenticationToken;
            SessionName = sessionName;
            EndpointDescription = endpoint;
            SessionTimeout = sessionTimeout;
            _maxQueuedMessages = Math.Max(1, maxQueuedMessages);
            Touch();
        }

        public NodeId Id { get; }

        public string SessionName { get; }

        public EndpointDescription EndpointDescription { get; }

        public IUserIdentity Identity { get; internal set; }

        public IUserIdentity EffectiveIdentity => Identity;

        public bool Activated { get; internal set; }

        internal NodeId AuthenticationToken { get; }

        internal double SessionTimeout { get; }

        internal bool IsClosed => _closed;

        internal bool HasExpired => !_closed &&
            (DateTime.UtcNow - new DateTime(Interlocked.Read(ref _lastContactTicks), DateTimeKind.Utc)).TotalMilliseconds > SessionTimeout;

        internal void Touch()
        {
            Interlocked.Exchange(ref _lastContactTicks, DateTime.UtcNow.Ticks);
        }

        /// <summary>Queues a message for the next publish call; the oldest goes when the queue is full.</summary>
        internal void QueueMessage(uint subscriptionId, NotificationMessage message)
        {
            if (_closed)
            {
                return;
            }

            _messages.Enqueue(new PublishResult(subscriptionId, message));

            while (_messages.Count > _maxQueuedMessages && _messages.TryDequeue(out _))
            {
            }

            _messageAvailable.Release();
        }

        /// <summary>The next queued message, or null when none comes within the timeout.</summary>
        internal async Task<PublishResult> WaitForMessageAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            var deadline = DateTime.UtcNow + timeout;

            while (true)
            {
                if (_closed)
                {
                    throw new ServiceResultException(StatusCodes.BadSessionClosed);
                }

                if (_messages.TryDequeue(out var result))
                {
                    return result;
                }

                var remaining = deadline - DateTime.UtcNow;

                if (remaining <= TimeSpan.Zero ||
                    !await _messageAvailable.WaitAsync(remaining, cancellationToken).ConfigureAwait(false))
                {
                    return null;
                }
            }
        }

        internal void Close()
        {
            _closed = true;
            _messageAvailable.Release();
        }

        public override string ToString() => SessionName + " (" + Id + ")";
    }
}
