// Plain in-process stand-in for the OPC UA server library: the state of a running server (namespaces,
// sessions, subscriptions, node managers) and the subscription limits of its configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.Ua.Server
{
    internal sealed class ServerInternalData : IServerInternal, IDisposable
    {
        private readonly Dictionary<uint, Subscription> _subscriptions = new Dictionary<uint, Subscription>();
        private readonly object _subscriptionsLock = new object();
        private readonly ServerConfiguration _configuration;
        private readonly SessionManager _sessionManager;
        private Timer _maintenanceTimer;
        private long _lastSubscriptionId;
        private long _lastMonitoredItemId;

        public ServerInternalData(ApplicationConfiguration configuration, ServerProperties properties)
        {
            ServerProperties = properties;
            _configuration = configuration.ServerConfiguration ?? new ServerConfiguration();

            NamespaceUris = new NamespaceTable();
            NamespaceUris.GetIndexOrAppend(string.IsNullOrEmpty(configuration.ApplicationUri)
                ? "urn:" + configuration.ApplicationName
                : configuration.ApplicationUri);

            DefaultSystemContext = new ServerSystemContext(this);
            _sessionManager = new SessionManager(_configuration);
            _sessionManager.SessionClosing += OnSessionClosing;
            AggregateManager = new AggregateManager(this);
            State = ServerState.Suspended;
        }

        public ServerProperties ServerProperties { get; }

        public NamespaceTable NamespaceUris { get; }

        public ServerSystemContext DefaultSystemContext { get; }

        public ISessionManager SessionManager => _sessionManager;

        internal SessionManager Sessions => _sessionManager;

        public AggregateManager AggregateManager { get; }

        public MasterNodeManager NodeManager { get; set; }

        public ServerState State { get; set; }

        public void StartMaintenance()
        {
            _maintenanceTimer = new Timer(_ => _sessionManager.CloseExpiredSessions(), null, 1000, 1000);
        }

        #region Subscriptions

        public Subscription CreateSubscription(OperationContext context, double requestedPublishingInterval,
            uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish,
            bool publishingEnabled, byte priority)
        {
            Revise(requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish,
                out var publishingInterval, out var lifetimeCount, out var keepAliveCount, out var notificationsPerPublish);

            lock (_subscriptionsLock)
            {
                if (_configuration.MaxSubscriptionCount > 0 && _subscriptions.Count >= _configuration.MaxSubscriptionCount)
                {
                    throw new ServiceResultException(StatusCodes.BadTooManySubscriptions);
                }

                var id = (uint)Interlocked.Increment(ref _lastSubscriptionId);
                var subscription = new Subscription(context.Session, id, publishingInterval, lifetimeCount, keepAliveCount,
                    notificationsPerPublish, publishingEnabled, priority);

                _subscriptions.Add(id, subscription);
                return subscription;
            }
        }

        public void ModifySubscription(Subscription subscription, double requestedPublishingInterval, uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority)
        {
            Revise(requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish,
                out var publishingInterval, out var lifetimeCount, out var keepAliveCount, out var notificationsPerPublish);

            subscription.Modify(publishingInterval, lifetimeCount, keepAliveCount, notificationsPerPublish, priority);
        }

        /// <summary>The subscription with the id, when it belongs to the session of the request.</summary>
        public Subscription GetSubscription(OperationContext context, uint subscriptionId)
        {
            lock (_subscriptionsLock)
            {
                if (_subscriptions.TryGetValue(subscriptionId, out var subscription) &&
                    ReferenceEquals(subscription.Session, context.Session))
                {
                    return subscription;
                }
            }

            throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid);
        }

        public void CreateMonitoredItems(OperationContext context, Subscription subscription, TimestampsToReturn timestampsToReturn,
            IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterResults,
            IList<IMonitoredItem> monitoredItems)
        {
            NodeManager.CreateMonitoredItems(context, subscription.Id, subscription.PublishingInterval, timestampsToReturn,
                itemsToCreate, errors, filterResults, monitoredItems, ref _lastMonitoredItemId);
        }

        /// <summary>Deletes the subscription and removes its items from the node managers.</summary>
        public void DeleteSubscription(OperationContext context, Subscription subscription)
        {
            lock (_subscriptionsLock)
            {
                _subscriptions.Remove(subscription.Id);
            }

            var items = subscription.GetItems();
            subscription.Dispose();

            if (items.Count > 0 && NodeManager != null)
            {
                NodeManager.DeleteMonitoredItems(context, items.Cast<IMonitoredItem>().ToList(), new ServiceResult[items.Count]);
            }
        }

        private void OnSessionClosing(Session session, SessionEventReason reason)
        {
            List<Subscription> owned;

            lock (_subscriptionsLock)
            {
                owned = _subscriptions.Values.Where(x => ReferenceEquals(x.Session, session)).ToList();
            }

            var context = new OperationContext(null, RequestType.DeleteSubscriptions, session);

            foreach (var subscription in owned)
            {
                DeleteSubscription(context, subscription);
            }
        }

        /// <summary>Keeps the publishing interval, keep-alive and lifetime within the configured limits.</summary>
        private void Revise(double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish, out double publishingInterval, out uint lifetimeCount, out uint keepAliveCount,
            out uint notificationsPerPublish)
        {
            publishingInterval = Math.Max(requestedPublishingInterval, Math.Max(_configuration.MinPublishingInterval, 1));
            publishingInterval = Math.Min(publishingInterval, Math.Max(_configuration.MaxPublishingInterval, 1));

            if (_configuration.PublishingResolution > 0)
            {
                publishingInterval = Math.Ceiling(publishingInterval / _configuration.PublishingResolution) *
                                     _configuration.PublishingResolution;
            }

            keepAliveCount = Math.Max(1, requestedMaxKeepAliveCount);

            lifetimeCount = Math.Max(requestedLifetimeCount, 3 * keepAliveCount);

            var lifetime = lifetimeCount * publishingInterval;

            if (_configuration.MaxSubscriptionLifetime > 0 && lifetime > _configuration.MaxSubscriptionLifetime)
            {
                lifetimeCount = (uint)Math.Max(3 * keepAliveCount, _configuration.MaxSubscriptionLifetime / publishingInterval);
            }
            else if (_configuration.MinSubscriptionLifetime > 0 && lifetime < _configuration.MinSubscriptionLifetime)
            {
                lifetimeCount = (uint)Math.Ceiling(_configuration.MinSubscriptionLifetime / publishingInterval);
            }

            notificationsPerPublish = maxNotificationsPerPublish;

            if (_configuration.MaxNotificationsPerPublish > 0 &&
                (notificationsPerPublish == 0 || notificationsPerPublish > _configuration.MaxNotificationsPerPublish))
            {
                notificationsPerPublish = (uint)_configuration.MaxNotificationsPerPublish;
            }
        }

        #endregion

        public void Dispose()
        {
            State = ServerState.Shutdown;
            _maintenanceTimer?.Dispose();
            _sessionManager.CloseAll();

            List<Subscription> remaining;

            lock (_subscriptionsLock)
            {
                remaining = _subscriptions.Values.ToList();
                _subscriptions.Clear();
            }

            foreach (var subscription in remaining)
            {
                subscription.Dispose();
            }

            NodeManager?.Shutdown();
        }
    }
}
