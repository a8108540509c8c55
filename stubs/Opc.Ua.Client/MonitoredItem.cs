// Plain in-process stand-in for the OPC UA client library: a monitored item of a client subscription;
// setting its parameters after creation marks it for the next ApplyChanges.
using System.Threading;

namespace Opc.Ua.Client
{
    public class MonitoredItem
    {
        private static long s_lastClientHandle;

        private int _samplingInterval = -1;
        private uint _queueSize;
        private bool _discardOldest = true;
        private MonitoringFilter _filter;
        private IEncodeable _lastValue;

        public MonitoredItem()
        {
            ClientHandle = Utils.IncrementIdentifier(ref s_lastClientHandle);
        }

        public string DisplayName { get; set; }

        public NodeId StartNodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;

        public string IndexRange { get; set; }

        public MonitoringMode MonitoringMode { get; set; } = MonitoringMode.Reporting;

        /// <summary>Milliseconds; -1 asks for the publishing interval.</summary>
        public int SamplingInterval
        {
            get => _samplingInterval;
            set
            {
                AttributesModified |= _samplingInterval != value;
                _samplingInterval = value;
            }
        }

        public uint QueueSize
        {
            get => _queueSize;
            set
            {
                AttributesModified |= _queueSize != value;
                _queueSize = value;
            }
        }

        public bool DiscardOldest
        {
            get => _discardOldest;
            set
            {
                AttributesModified |= _discardOldest != value;
                _discardOldest = value;
            }
        }

        public MonitoringFilter Filter
        {
            get => _filter;
            set
            {
                AttributesModified |= !ReferenceEquals(_filter, value);
                _filter = value;
            }
        }

        /// <summary>Application data kept with the item.</summary>
        public object Handle { get; set; }

        /// <summary>The handle that ties the server's notifications to this item; unique in the process.</summary>
        public uint ClientHandle { get; }

        public Subscription Subscription { get; internal set; }

        public MonitoredItemStatus Status { get; } = new MonitoredItemStatus();

        public bool Created => Status.Created;

        /// <summary>True when settings changed since the item was created or last modified.</summary>
        public bool AttributesModified { get; internal set; }

        /// <summary>The last notification received for the item.</summary>
        public IEncodeable LastValue
        {
            get => Volatile.Read(ref _lastValue);
            internal set => Volatile.Write(ref _lastValue, value);
        }

        public override string ToString() => DisplayName ?? StartNodeId?.ToString() ?? ClientHandle.ToString();
    }
}
