// Plain in-process stand-in for the OPC UA server library: a monitored item on the server. Values
// queued by the node's monitored node pass the data change filter (trigger, deadband) into a bounded
// queue that the subscription drains on each publishing cycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    public class MonitoredItem : IDataChangeMonitoredItem
    {
        private const uint SemanticsChangedBit = 0x00004000;
        private const uint OverflowBits = 0x00000480;

        private readonly object _lock = new object();
        private readonly Queue<DataValue> _queue = new Queue<DataValue>();
        private DataValue _lastValue;
        private bool _semanticsChanged;

        public MonitoredItem(
            IServerInternal server,
            INodeManager nodeManager,
            object managerHandle,
            uint subscriptionId,
            uint id,
            ReadValueId itemToMonitor,
            DiagnosticsMasks diagnosticsMasks,
            TimestampsToReturn timestampsToReturn,
            MonitoringMode monitoringMode,
            uint clientHandle,
            MonitoringFilter originalFilter,
            MonitoringFilter filterToUse,
            Range range,
            double samplingInterval,
            uint queueSize,
            bool discardOldest,
            double sourceSamplingInterval)
        {
            NodeManager = nodeManager;
            ManagerHandle = managerHandle;
            Id = id;
            AttributeId = itemToMonitor?.AttributeId ?? Attributes.Value;
            IndexRange = NumericRange.Parse(itemToMonitor?.IndexRange);
            DataEncoding = itemToMonitor?.DataEncoding;
            DiagnosticsMasks = diagnosticsMasks;
            TimestampsToReturn = timestampsToReturn;
            MonitoringMode = monitoringMode;
            ClientHandle = clientHandle;
            Filter = filterToUse;
            SamplingInterval = samplingInterval;
            QueueSize = Math.Max(1u, queueSize);
            DiscardOldest = discardOldest;
        }

        public uint Id { get; }

        public uint ClientHandle { get; private set; }

        public INodeManager NodeManager { get; }

        public object ManagerHandle { get; }

        public uint AttributeId { get; }

        public NumericRange IndexRange { get; }

        public QualifiedName DataEncoding { get; }

        public DiagnosticsMasks DiagnosticsMasks { get; private set; }

        public TimestampsToReturn TimestampsToReturn { get; private set; }

        public MonitoringMode MonitoringMode { get; private set; }

        public MonitoringFilter Filter { get; private set; }

        public double SamplingInterval { get; private set; }

        public uint QueueSize { get; private set; }

        public bool DiscardOldest { get; private set; }

        /// <summary>The subscription the item belongs to; null until the subscription takes it.</summary>
        public ISubscription SubscriptionCallback { get; set; }

        public Session Session => SubscriptionCallback?.Session;

        /// <summary>The next queued value carries the SemanticsChanged bit.</summary>
        public void SetSemanticsChanged()
        {
            lock (_lock)
            {
                _semanticsChanged = true;
            }
        }

        public void QueueValue(DataValue value, ServiceResult error)
        {
            QueueValue(value, error, false);
        }

        /// <summary>Queues a new value unless the filter finds no reportable change (bypassFilter skips it).</summary>
        public virtual void QueueValue(DataValue value, ServiceResult error, bool bypassFilter)
        {
            if (MonitoringMode == MonitoringMode.Disabled)
            {
                return;
            }

            if (value == null || ServiceResult.IsBad(error))
            {
                value = new DataValue
                {
                    StatusCode = error?.StatusCode ?? StatusCodes.BadUnexpectedError,
                    SourceTimestamp = value?.SourceTimestamp ?? DateTime.MinValue,
                    ServerTimestamp = value?.ServerTimestamp ?? DateTime.UtcNow
                };
            }
            else
            {
                value = value.Copy();
            }

            lock (_lock)
            {
                if (!bypassFilter && _lastValue != null && !HasChanged(_lastValue, value))
                {
                    return;
                }

                _lastValue = value;

                var queued = value.Copy();

                if (_semanticsChanged)
                {
                    queued.StatusCode = queued.StatusCode.Code | SemanticsChangedBit;
                    _semanticsChanged = false;
                }

                switch (TimestampsToReturn)
                {
                    case TimestampsToReturn.Source:
                        queued.ServerTimestamp = DateTime.MinValue;
                        break;
                    case TimestampsToReturn.Server:
                        queued.SourceTimestamp = DateTime.MinValue;
                        break;
                    case TimestampsToReturn.Neither:
                        queued.SourceTimestamp = DateTime.MinValue;
                        queued.ServerTimestamp = DateTime.MinValue;
                        break;
                }

                if (_queue.Count >= QueueSize)
                {
                    if (DiscardOldest)
                    {
                        _queue.Dequeue();

                        if (QueueSize > 1 && _queue.Count > 0)
                        {
                            var oldest = _queue.Peek();
                            oldest.StatusCode = oldest.StatusCode.Code | OverflowBits;
                        }
                    }
                    else
                    {
                        // The newest queued value is replaced.
                        var kept = _queue.ToArray();
                        _queue.Clear();

                        for (var i = 0; i < kept.Length - 1; i++)
                        {
                            _queue.Enqueue(kept[i]);
                        }

                        if (QueueSize > 1)
                        {
                            queued.StatusCode = queued.StatusCode.Code | OverflowBits;
                        }
                    }
                }

                _queue.Enqueue(queued);
            }

            SubscriptionCallback?.ItemNotificationsAvailable(this);
        }

        /// <summary>Moves the queued values into notifications, at most max of them (all when max is 0).</summary>
        internal void Publish(IList<MonitoredItemNotification> notifications, uint max)
        {
            lock (_lock)
            {
                while (_queue.Count > 0 && (max == 0 || notifications.Count < max))
                {
                    notifications.Add(new MonitoredItemNotification { ClientHandle = ClientHandle, Value = _queue.Dequeue() });
                }
            }
        }

        internal void Modify(DiagnosticsMasks diagnosticsMasks, TimestampsToReturn timestampsToReturn, uint clientHandle,
            MonitoringFilter filterToUse, double samplingInterval, uint queueSize, bool discardOldest)
        {
            lock (_lock)
            {
                DiagnosticsMasks = diagnosticsMasks;
                TimestampsToReturn = timestampsToReturn;
                ClientHandle = clientHandle;
                Filter = filterToUse;
                SamplingInterval = samplingInterval;
                QueueSize = Math.Max(1u, queueSize);
                DiscardOldest = discardOldest;

                while (_queue.Count > QueueSize)
                {
                    _queue.Dequeue();
                }
            }
        }

        private bool HasChanged(DataValue last, DataValue value)
        {
            var filter = Filter as DataChangeFilter;
            var trigger = filter?.Trigger ?? DataChangeTrigger.StatusValue;

            if (last.StatusCode != value.StatusCode)
            {
                return true;
            }

            if (trigger == DataChangeTrigger.Status)
            {
                return false;
            }

            if (trigger == DataChangeTrigger.StatusValueTimestamp && last.SourceTimestamp != value.SourceTimestamp)
            {
                return true;
            }

            return ValueChanged(last.Value, value.Value, filter);
        }

        private bool ValueChanged(object last, object value, DataChangeFilter filter)
        {
            var deadbandType = (DeadbandType)(filter?.DeadbandType ?? 0);

            if (deadbandType == DeadbandType.None || filter.DeadbandValue <= 0)
            {
                return !Utils.IsEqual(last, value);
            }

            double deadband = filter.DeadbandValue;

            if (last is IList lastList && value is IList list && !(last is string))
            {
                if (lastList.Count != list.Count)
                {
                    return true;
                }

                for (var i = 0; i < list.Count; i++)
                {
                    if (ExceedsDeadband(lastList[i], list[i], deadband))
                    {
                        return true;
                    }
                }

                return false;
            }

            return ExceedsDeadband(last, value, deadband);
        }

        private static bool ExceedsDeadband(object last, object value, double deadband)
        {
            if (!TryGetNumber(last, out var a) || !TryGetNumber(value, out var b))
            {
                return !Utils.IsEqual(last, value);
            }

            return Math.Abs(a - b) > deadband;
        }

        private static bool TryGetNumber(object value, out double number)
        {
            switch (value)
            {
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    number = Convert.ToDouble(value);
                    return true;
                default:
                    number = 0;
                    return false;
            }
        }
    }
}
