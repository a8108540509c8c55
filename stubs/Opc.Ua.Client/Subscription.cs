// Plain in-process stand-in for the OPC UA client library: a subscription of a client session. It is
// created, modified and deleted on the server together with its monitored items; the session hands it
// the notification messages the server publishes for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Client
{
    public class Subscription : IDisposable
    {
        private readonly object _lock = new object();
        private readonly List<MonitoredItem> _items = new List<MonitoredItem>();
        private readonly List<MonitoredItem> _deletedItems = new List<MonitoredItem>();
        private DateTime _lastNotificationTime;
        private DateTime _publishTime;
        private bool _disposed;

        /// <summary>Milliseconds.</summary>
        public int PublishingInterval { get; set; }

        public uint KeepAliveCount { get; set; } = 10;

        public uint LifetimeCount { get; set; } = 1000;

        public uint MaxNotificationsPerPublish { get; set; }

        public bool PublishingEnabled { get; set; }

        public byte Priority { get; set; }

        public TimestampsToReturn TimestampsToReturn { get; set; } = TimestampsToReturn.Both;

        /// <summary>The server's id of the subscription; 0 while it is not created.</summary>
        public uint Id { get; private set; }

        public bool Created => Id != 0;

        public double CurrentPublishingInterval { get; private set; }

        public uint CurrentKeepAliveCount { get; private set; }

        public uint CurrentLifetimeCount { get; private set; }

        public byte CurrentPriority { get; private set; }

        public bool CurrentPublishingEnabled { get; private set; }

        public Session Session { get; internal set; }

        public IEnumerable<MonitoredItem> MonitoredItems
        {
            get { lock (_lock) { return _items.ToArray(); } }
        }

        /// <summary>True while items wait to be created, modified or deleted on the server.</summary>
        public bool ChangesPending
        {
            get
            {
                lock (_lock)
                {
                    return _deletedItems.Count > 0 || _items.Any(x => !x.Created || x.AttributesModified);
                }
            }
        }

        /// <summary>UTC time the last message (data or keep-alive) arrived.</summary>
        public DateTime LastNotificationTime
        {
            get { lock (_lock) { return _lastNotificationTime; } }
        }

        /// <summary>The server's publish time of the last message.</summary>
        public DateTime PublishTime
        {
            get { lock (_lock) { return _publishTime; } }
        }

        public void AddItem(MonitoredItem monitoredItem)
        {
            if (monitoredItem == null)
            {
                throw new ArgumentNullException(nameof(monitoredItem));
            }

            lock (_lock)
            {
                if (_items.Contains(monitoredItem))
                {
                    return;
                }

                _items.Add(monitoredItem);
                _deletedItems.Remove(monitoredItem);
                monitoredItem.Subscription = this;
            }
        }

        /// <summary>Removes the item; a created item is deleted on the server by the next ApplyChanges.</summary>
        public void RemoveItem(MonitoredItem monitoredItem)
        {
            if (monitoredItem == null)
            {
                throw new ArgumentNullException(nameof(monitoredItem));
            }

            lock (_lock)
            {
                if (!_items.Remove(monitoredItem))
                {
                    return;
                }

                if (monitoredItem.Created)
                {
                    _deletedItems.Add(monitoredItem);
                }

                monitoredItem.Subscription = null;
            }
        }

        public MonitoredItem FindItemByClientHandle(uint clientHandle)
        {
            lock (_lock)
            {
                return _items.FirstOrDefault(x => x.ClientHandle == clientHandle);
            }
        }

        /// <summary>Creates the subscription on the server, then its monitored items.</summary>
        public async Task CreateAsync(CancellationToken cancellationToken = default)
        {
            var session = GetSession();

            if (Created)
            {
                throw new ServiceResultException(StatusCodes.BadInvalidState, "The subscription is already created.");
            }

            var revised = await session.InvokeAsync((server, header) =>
            {
                server.CreateSubscription(header, PublishingInterval, LifetimeCount, KeepAliveCount, MaxNotificationsPerPublish,
                    PublishingEnabled, Priority, out var id, out var interval, out var lifetime, out var keepAlive);
                return (id, interval, lifetime, keepAlive);
            }, cancellationToken).ConfigureAwait(false);

            lock (_lock)
            {
                Id = revised.id;
                CurrentPublishingInterval = revised.interval;
                CurrentLifetimeCount = revised.lifetime;
                CurrentKeepAliveCount = revised.keepAlive;
                CurrentPriority = Priority;
                CurrentPublishingEnabled = PublishingEnabled;
                _lastNotificationTime = DateTime.UtcNow;
                _deletedItems.Clear();
            }

            await CreateItemsAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Sends the changed subscription settings to the server.</summary>
        public async Task ModifyAsync(CancellationToken cancellationToken = default)
        {
            var session = GetSession();
            var id = GetId();

            var revised = await session.InvokeAsync((server, header) =>
            {
                server.ModifySubscription(header, id, PublishingInterval, LifetimeCount, KeepAliveCount, MaxNotificationsPerPublish,
                    Priority, out var interval, out var lifetime, out var keepAlive);
                return (interval, lifetime, keepAlive);
            }, cancellationToken).ConfigureAwait(false);

            lock (_lock)
            {
                CurrentPublishingInterval = revised.interval;
                CurrentLifetimeCount = revised.lifetime;
                CurrentKeepAliveCount = revised.keepAlive;
                CurrentPriority = Priority;
            }
        }

        /// <summary>Deletes the subscription on the server; silent swallows the errors.</summary>
        public async Task DeleteAsync(bool silent, CancellationToken cancellationToken = default)
        {
            try
            {
                var session = GetSession();
                var id = GetId();

                var results = await session.InvokeAsync((server, header) =>
                {
                    server.DeleteSubscriptions(header, new[] { id }, out var statusCodes);
                    return statusCodes;
                }, cancellationToken).ConfigureAwait(false);

                if (StatusCode.IsBad(results[0]))
                {
                    throw new ServiceResultException(results[0].Code);
                }
            }
            catch (Exception) when (silent)
            {
            }
            finally
            {
                lock (_lock)
                {
                    Id = 0;
                    CurrentPublishingEnabled = false;
                    _deletedItems.Clear();

                    foreach (var item in _items)
                    {
                        item.Status.SetDeleted();
                    }
                }
            }
        }

        /// <summary>Deletes the removed items, modifies the changed ones and creates the new ones on the server.</summary>
        public async Task ApplyChangesAsync(CancellationToken cancellationToken = default)
        {
            await DeleteItemsAsync(cancellationToken).ConfigureAwait(false);
            await ModifyItemsAsync(cancellationToken).ConfigureAwait(false);
            await CreateItemsAsync(cancellationToken).ConfigureAwait(false);
        }

        private async Task CreateItemsAsync(CancellationToken cancellationToken)
        {
            List<MonitoredItem> items;

            lock (_lock)
            {
                items = _items.Where(x => !x.Created).ToList();
            }

            if (items.Count == 0)
            {
                return;
            }

            var session = GetSession();
            var id = GetId();
            var requests = items.Select(x => new MonitoredItemCreateRequest
            {
                ItemToMonitor = new ReadValueId { NodeId = x.StartNodeId, AttributeId = x.AttributeId, IndexRange = x.IndexRange },
                MonitoringMode = x.MonitoringMode,
                RequestedParameters = CreateParameters(x)
            }).ToList();

            var results = await session.InvokeAsync((server, header) =>
            {
                server.CreateMonitoredItems(header, id, TimestampsToReturn, requests, out var created);
                return created;
            }, cancellationToken).ConfigureAwait(false);

            for (var i = 0; i < items.Count; i++)
            {
                items[i].Status.SetCreateResult(requests[i], results[i]);
                items[i].AttributesModified = false;
            }
        }

        private async Task ModifyItemsAsync(CancellationToken cancellationToken)
        {
            List<MonitoredItem> items;

            lock (_lock)
            {
                items = _items.Where(x => x.Created && x.AttributesModified).ToList();
            }

            if (items.Count == 0)
            {
                return;
            }

            var session = GetSession();
            var id = GetId();
            var requests = items.Select(x => new MonitoredItemModifyRequest
            {
                MonitoredItemId = x.Status.Id,
                RequestedParameters = CreateParameters(x)
            }).ToList();

            var results = await session.InvokeAsync((server, header) =>
            {
                server.ModifyMonitoredItems(header, id, TimestampsToReturn, requests, out var modified);
                return modified;
            }, cancellationToken).ConfigureAwait(false);

            for (var i = 0; i < items.Count; i++)
            {
                items[i].Status.SetModifyResult(requests[i], results[i]);
                items[i].AttributesModified = false;
            }
        }

        private async Task DeleteItemsAsync(CancellationToken cancellationToken)
        {
            List<MonitoredItem> items;

            lock (_lock)
            {
                items = _deletedItems.Where(x => x.Created).ToList();
                _deletedItems.Clear();
            }

            if (items.Count == 0 || !Created)
            {
                return;
            }

            var session = GetSession();
            var id = GetId();
            var ids = items.Select(x => x.Status.Id).ToList();

            await session.InvokeAsync((server, header) =>
            {
                server.DeleteMonitoredItems(header, id, ids, out var results);
                return results;
            }, cancellationToken).ConfigureAwait(false);

            foreach (var item in items)
            {
                item.Status.SetDeleted();
            }
        }

        private static MonitoringParameters CreateParameters(MonitoredItem item) => new MonitoringParameters
        {
            ClientHandle = item.ClientHandle,
            SamplingInterval = item.SamplingInterval,
            Filter = item.Filter == null ? null : new ExtensionObject(item.Filter),
            QueueSize = item.QueueSize,
            DiscardOldest = item.DiscardOldest
        };

        /// <summary>Takes a message the server published: stores the item values and the notification times.</summary>
        internal void SaveMessage(NotificationMessage message)
        {
            lock (_lock)
            {
                _lastNotificationTime = DateTime.UtcNow;
                _publishTime = message.PublishTime;

                foreach (var data in message.NotificationData)
                {
                    if (data?.Body is DataChangeNotification notification)
                    {
                        foreach (var itemNotification in notification.MonitoredItems)
                        {
                            var item = _items.FirstOrDefault(x => x.ClientHandle == itemNotification.ClientHandle);

                            if (item != null)
                            {
                                item.LastValue = itemNotification;
                            }
                        }
                    }
                }
            }
        }

        private Session GetSession()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Subscription));
            }

            return Session ?? throw new ServiceResultException(StatusCodes.BadInvalidState,
                "The subscription has not been added to a session.");
        }

        private uint GetId()
        {
            var id = Id;
            return id != 0 ? id : throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid, "The subscription is not created.");
        }

        /// <summary>Releases the subscription locally; the server's subscription is left as it is.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                Session?.DetachSubscription(this);
            }
        }
    }
}
