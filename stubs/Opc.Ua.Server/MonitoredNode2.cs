// Plain in-process stand-in for the OPC UA server library: the data-change monitored items of one
// node. It listens to the node's change reports (ClearChangeMasks) and queues the new attribute value
// in each item.
using System;
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    public class MonitoredNode2
    {
        private NodeState _node;

        public MonitoredNode2(CustomNodeManager2 nodeManager, NodeState node)
        {
            _node = node ?? throw new ArgumentNullException(nameof(node));
        }

        /// <summary>The node whose changes are reported; a new instance takes over the listening.</summary>
        public NodeState Node
        {
            get => _node;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (ReferenceEquals(_node, value))
                {
                    return;
                }

                if (HasMonitoredItems)
                {
                    _node.StateChanged -= OnMonitoredNodeChanged;
                    value.StateChanged += OnMonitoredNodeChanged;
                }

                _node = value;
            }
        }

        public List<MonitoredItem> DataChangeMonitoredItems { get; } = new List<MonitoredItem>();

        public bool HasMonitoredItems => DataChangeMonitoredItems.Count > 0;

        public void Add(MonitoredItem monitoredItem)
        {
            if (DataChangeMonitoredItems.Count == 0)
            {
                _node.StateChanged += OnMonitoredNodeChanged;
            }

            DataChangeMonitoredItems.Add(monitoredItem);
        }

        public void Remove(MonitoredItem monitoredItem)
        {
            if (DataChangeMonitoredItems.Remove(monitoredItem) && DataChangeMonitoredItems.Count == 0)
            {
                _node.StateChanged -= OnMonitoredNodeChanged;
            }
        }

        /// <summary>Reads the item's attribute from the node and queues it in the item.</summary>
        public void QueueValue(ISystemContext context, NodeState node, MonitoredItem monitoredItem)
        {
            var value = new DataValue
            {
                ServerTimestamp = DateTime.UtcNow,
                StatusCode = StatusCodes.Good
            };

            var error = node.ReadAttribute(context, monitoredItem.AttributeId, monitoredItem.IndexRange,
                monitoredItem.DataEncoding, value);

            monitoredItem.QueueValue(ServiceResult.IsBad(error) ? null : value, error, false);
        }

        private void OnMonitoredNodeChanged(ISystemContext context, NodeState node, NodeStateChangeMasks changes)
        {
            // Copied: a value queued by one item may let code add or remove items.
            foreach (var monitoredItem in DataChangeMonitoredItems.ToArray())
            {
                var reportable = monitoredItem.AttributeId == Attributes.Value
                    ? (changes & (NodeStateChangeMasks.Value | NodeStateChangeMasks.Deleted)) != 0
                    : (changes & NodeStateChangeMasks.NonValue) != 0;

                if (reportable)
                {
                    QueueValue(context, node, monitoredItem);
                }
            }
        }
    }
}
