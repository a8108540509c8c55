// Plain in-process stand-in for the OPC UA server library: a subscription of a session. Each
// publishing interval it collects the queued values of its reporting items into a notification
// message for the session's publish calls, or sends a keep-alive after KeepAliveCount empty cycles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.Ua.Server
{
    internal sealed class Subscription : ISubscription, IDisposable
    {
        private readonly object _lock = new object();
        private readonly Dictionary<uint, MonitoredItem> _items = new Dictionary<uint, MonitoredItem>();
        private readonly List<MonitoredItemNotification> _pending = new List<MonitoredItemNotification>();
        private readonly Timer _timer;
        private uint _keepAliveCounter;
        private uint _sequenceNumber;
        private bool _disposed;

        public Subscription(Session session, uint id, double publishingInterval, uint lifetimeCount, uint maxKeepAliveCount,
            uint maxNotificationsPerPublish, bool publishingEnabled, byte priority)
        {
            Session = session;
            Id = id;
            PublishingInterval = publishingInterval;
            LifetimeCount = lifetimeCount;
            MaxKeepAliveCount = maxKeepAliveCount;
            MaxNotificationsPerPublish = maxNotificationsPerPublish;
            PublishingEnabled = publishingEnabled;
            Priority = priority;

            // The first cycle sends a keep-alive at once, so the client sees the subscription live.
            _keepAliveCounter = maxKeepAliveCount;
            _timer = new Timer(OnPublishingTimer, null, TimeSpan.FromMilliseconds(publishingInterval),
                TimeSpan.FromMilliseconds(publishingInterval));
        }

        public uint Id { get; }

        public Session Session { get; }

        public double PublishingInterval { get; private set; }

        public uint LifetimeCount { get; private set; }

        public uint MaxKeepAliveCount { get; private set; }

        public uint MaxNotificationsPerPublish { get; private set; }

        public bool PublishingEnabled { get; private set; }

        public byte Priority { get; private set; }

        public void ItemNotificationsAvailable(IMonitoredItem monitoredItem)
        {
            // Queued values are collected on the next publishing cycle.
        }

        public void Modify(double publishingInterval, uint lifetimeCount, uint maxKeepAliveCount, uint maxNotificationsPerPublish,
            byte priority)
        {
            lock (_lock)
            {
                PublishingInterval = publishingInterval;
                LifetimeCount = lifetimeCount;
                MaxKeepAliveCount = maxKeepAliveCount;
                MaxNotificationsPerPublish = maxNotificationsPerPublish;
                Priority = priority;

                if (!_disposed)
                {
                    _timer.Change(TimeSpan.FromMilliseconds(publishingInterval), TimeSpan.FromMilliseconds(publishingInterval));
                }
            }
        }

        public void AddItem(MonitoredItem item)
        {
            lock (_lock)
            {
                _items[item.Id] = item;
            }

            item.SubscriptionCallback = this;
        }

        public MonitoredItem FindItem(uint id)
        {
            lock (_lock)
            {
                return _items.TryGetValue(id, out var item) ? item : null;
            }
        }

        public MonitoredItem RemoveItem(uint id)
        {
            MonitoredItem item;

            lock (_lock)
            {
                if (!_items.TryGetValue(id, out item))
                {
                    return null;
                }

                _items.Remove(id);
                _pending.RemoveAll(x => x.ClientHandle == item.ClientHandle);
            }

            item.SubscriptionCallback = null;
            return item;
        }

        public List<MonitoredItem> GetItems()
        {
            lock (_lock)
            {
                return _items.Values.ToList();
            }
        }

        private void OnPublishingTimer(object state)
        {
            if (!Monitor.TryEnter(_lock))
            {
                // The previous cycle is still running.
                return;
            }

            try
            {
                if (_disposed || Session.IsClosed)
                {
                    return;
                }

                foreach (var item in _items.Values)
                {
                    if (item.MonitoringMode == MonitoringMode.Reporting)
                    {
                        item.Publish(_pending, 0);
                    }
                }

                if (PublishingEnabled && _pending.Count > 0)
                {
                    var count = MaxNotificationsPerPublish == 0 ? _pending.Count : (int)Math.Min(MaxNotificationsPerPublish, (uint)_pending.Count);
                    var notification = new DataChangeNotification();
                    notification.MonitoredItems.AddRange(_pending.Take(count));
                    _pending.RemoveRange(0, count);

                    var message = new NotificationMessage
                    {
                        SequenceNumber = ++_sequenceNumber,
                        PublishTime = DateTime.UtcNow
                    };

                    message.NotificationData.Add(new ExtensionObject(notification));
                    Session.QueueMessage(Id, message);
                    _keepAliveCounter = 0;
                }
                else if (++_keepAliveCounter >= MaxKeepAliveCount)
                {
                    Session.QueueMessage(Id, new NotificationMessage { SequenceNumber = _sequenceNumber + 1, PublishTime = DateTime.UtcNow });
                    _keepAliveCounter = 0;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        public void Dispose()
        {
            List<MonitoredItem> items;

            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _timer.Dispose();
                items = _items.Values.ToList();
                _items.Clear();
                _pending.Clear();
            }

            foreach (var item in items)
            {
                item.SubscriptionCallback = null;
            }
        }
    }
}
