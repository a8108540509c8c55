// Plain in-process stand-in for the OPC UA server library: the base of a node manager that keeps its
// address space as node states in memory (its predefined nodes) and serves read, write, browse, call,
// history read and monitored items on them. Every service works on the nodes its GetManagerHandle finds
// and leaves the others to the other node managers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    public class CustomNodeManager2 : INodeManager, IDisposable
    {
        private readonly object _lock = new object();
        private readonly string[] _namespaceUris;

        protected CustomNodeManager2(IServerInternal server, params string[] namespaceUris)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            _namespaceUris = namespaceUris ?? Array.Empty<string>();
            NamespaceIndexes = _namespaceUris.Select(x => server.NamespaceUris.GetIndexOrAppend(x)).ToArray();
            SystemContext = server.DefaultSystemContext.Copy(null);
            PredefinedNodes = new Dictionary<NodeId, NodeState>();
            MonitoredItems = new Dictionary<uint, IDataChangeMonitoredItem>();
            MonitoredNodes = new Dictionary<NodeId, MonitoredNode2>();
            MaxQueueSize = 1000;
        }

        #region Properties

        /// <summary>Guards the address space; services hold it while they touch nodes.</summary>
        public object Lock => _lock;

        public ServerSystemContext SystemContext { get; }

        public IEnumerable<string> NamespaceUris => _namespaceUris;

        public ushort NamespaceIndex => NamespaceIndexes.Length > 0 ? NamespaceIndexes[0] : (ushort)0;

        protected ushort[] NamespaceIndexes { get; }

        protected IServerInternal Server { get; }

        protected Dictionary<NodeId, NodeState> PredefinedNodes { get; }

        protected Dictionary<uint, IDataChangeMonitoredItem> MonitoredItems { get; }

        protected Dictionary<NodeId, MonitoredNode2> MonitoredNodes { get; }

        /// <summary>The largest queue a monitored item of this manager gets.</summary>
        protected uint MaxQueueSize { get; set; }

        #endregion

        #region Address space

        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
        }

        public virtual void DeleteAddressSpace()
        {
            lock (Lock)
            {
                foreach (var node in PredefinedNodes.Values.ToList())
                {
                    node.Dispose();
                }

                PredefinedNodes.Clear();
                MonitoredNodes.Clear();
                MonitoredItems.Clear();
            }
        }

        /// <summary>Adds references of other node managers to the nodes of this one.</summary>
        public virtual void AddReferences(IDictionary<NodeId, IList<IReference>> references)
        {
            lock (Lock)
            {
                foreach (var entry in references)
                {
                    if (PredefinedNodes.TryGetValue(entry.Key, out var source))
                    {
                        foreach (var reference in entry.Value)
                        {
                            source.AddReference(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId);
                        }
                    }
                }
            }
        }

        internal void RemoveReference(LocalReference reference)
        {
            lock (Lock)
            {
                if (PredefinedNodes.TryGetValue(reference.SourceId, out var source))
                {
                    source.RemoveReference(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId);
                }
            }
        }

        protected virtual bool IsNodeIdInNamespace(NodeId nodeId) =>
            !NodeId.IsNull(nodeId) && NamespaceIndexes.Contains(nodeId.NamespaceIndex);

        public object GetManagerHandle(NodeId nodeId) => GetManagerHandle(SystemContext, nodeId, null);

        /// <summary>The handle of a predefined node of this manager, or null.</summary>
        protected virtual NodeHandle GetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            if (!IsNodeIdInNamespace(nodeId))
            {
                return null;
            }

            lock (Lock)
            {
                if (PredefinedNodes.TryGetValue(nodeId, out var node))
                {
                    return new NodeHandle { Node = node };
                }
            }

            return null;
        }

        /// <summary>Registers the node and, through this same method, each of its children.</summary>
        protected virtual void AddPredefinedNode(ISystemContext context, NodeState node)
        {
            lock (Lock)
            {
                PredefinedNodes[node.NodeId] = node;

                var children = new List<BaseInstanceState>();
                node.GetChildren(context, children);

                foreach (var child in children)
                {
                    AddPredefinedNode(context, child);
                }
            }
        }

        /// <summary>
        /// Unregisters the node and its children, reports their deletion and detaches the node from its
        /// parent; references other managers hold to it are collected in referencesToRemove.
        /// </summary>
        protected virtual void RemovePredefinedNode(ISystemContext context, NodeState node, List<LocalReference> referencesToRemove)
        {
            lock (Lock)
            {
                PredefinedNodes.Remove(node.NodeId);

                node.ChangeMasks |= NodeStateChangeMasks.Deleted;
                node.ClearChangeMasks(context, false);

                if (node is BaseInstanceState instance && instance.Parent != null)
                {
                    instance.Parent.RemoveChild(instance);
                }

                foreach (var reference in node.GetReferences())
                {
                    var targetId = ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris);

                    if (targetId != null && !PredefinedNodes.ContainsKey(targetId))
                    {
                        referencesToRemove.Add(new LocalReference(targetId, reference.ReferenceTypeId, !reference.IsInverse, node.NodeId));
                    }
                }

                var children = new List<BaseInstanceState>();
                node.GetChildren(context, children);

                foreach (var child in children)
                {
                    RemovePredefinedNode(context, child, referencesToRemove);
                }
            }
        }

        /// <summary>Deletes a predefined node and its children; false when there is no such node.</summary>
        protected virtual bool DeleteNode(ServerSystemContext context, NodeId nodeId)
        {
            var referencesToRemove = new List<LocalReference>();

            lock (Lock)
            {
                if (!PredefinedNodes.TryGetValue(nodeId, out var node))
                {
                    return false;
                }

                RemovePredefinedNode(context, node, referencesToRemove);
            }

            if (referencesToRemove.Count > 0)
            {
                Server.NodeManager?.RemoveReferences(referencesToRemove);
            }

            return true;
        }

        /// <summary>In-process every monitored node is a predefined node: the node itself is its cache entry.</summary>
        protected NodeState AddNodeToComponentCache(ISystemContext context, NodeHandle handle, NodeState node)
        {
            return node;
        }

        #endregion

        #region Read, write, browse, call

        public virtual void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead,
            IList<DataValue> values, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new Dictionary<NodeId, NodeState>();

            lock (Lock)
            {
                for (var i = 0; i < nodesToRead.Count; i++)
                {
                    var nodeToRead = nodesToRead[i];

                    if (nodeToRead.Processed)
                    {
                        continue;
                    }

                    var handle = GetManagerHandle(systemContext, nodeToRead.NodeId, cache);

                    if (handle == null)
                    {
                        continue;
                    }

                    nodeToRead.Processed = true;

                    var value = values[i] = new DataValue { ServerTimestamp = DateTime.UtcNow };

                    if (!TryParseRange(nodeToRead.IndexRange, out var range))
                    {
                        errors[i] = StatusCodes.BadIndexRangeInvalid;
                        continue;
                    }

                    errors[i] = handle.Node.ReadAttribute(systemContext, nodeToRead.AttributeId, range, nodeToRead.DataEncoding, value);
                }
            }
        }

        /// <summary>Writes through StdWrite.</summary>
        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            StdWrite(context, nodesToWrite, errors);
        }

        /// <summary>
        /// The standard write: under the lock, writes each attribute of this manager's nodes and
        /// reports the change to the node's monitored items.
        /// </summary>
        protected void StdWrite(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new Dictionary<NodeId, NodeState>();

            lock (Lock)
            {
                for (var i = 0; i < nodesToWrite.Count; i++)
                {
                    var nodeToWrite = nodesToWrite[i];

                    if (nodeToWrite.Processed)
                    {
                        continue;
                    }

                    var handle = GetManagerHandle(systemContext, nodeToWrite.NodeId, cache);

                    if (handle == null)
                    {
                        continue;
                    }

                    nodeToWrite.Processed = true;

                    if (!TryParseRange(nodeToWrite.IndexRange, out var range))
                    {
                        errors[i] = StatusCodes.BadIndexRangeInvalid;
                        continue;
                    }

                    if (nodeToWrite.Value == null)
                    {
                        errors[i] = StatusCodes.BadTypeMismatch;
                        continue;
                    }

                    errors[i] = handle.Node.WriteAttribute(systemContext, nodeToWrite.AttributeId, range, nodeToWrite.Value);

                    if (ServiceResult.IsGood(errors[i]))
                    {
                        handle.Node.ClearChangeMasks(systemContext, false);
                    }
                }
            }
        }

        /// <summary>Collects the references of one node of this manager; false when the node is not here.</summary>
        internal bool Browse(ServerSystemContext systemContext, ViewDescription view, BrowseDescription nodeToBrowse,
            List<IReference> references)
        {
            var handle = GetManagerHandle(systemContext, nodeToBrowse.NodeId, null);

            if (handle == null)
            {
                return false;
            }

            lock (Lock)
            {
                using (var browser = handle.Node.CreateBrowser(systemContext, view, nodeToBrowse.ReferenceTypeId,
                           nodeToBrowse.IncludeSubtypes, nodeToBrowse.BrowseDirection, null, null, false))
                {
                    for (var reference = browser.Next(); reference != null; reference = browser.Next())
                    {
                        references.Add(reference);
                    }
                }
            }

            return true;
        }

        /// <summary>The node state of a node of this manager, or null.</summary>
        internal NodeState FindNode(ServerSystemContext systemContext, NodeId nodeId) =>
            GetManagerHandle(systemContext, nodeId, null)?.Node;

        /// <summary>Calls the methods of this manager; the method runs outside the lock.</summary>
        internal void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results,
            IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);

            for (var i = 0; i < methodsToCall.Count; i++)
            {
                var request = methodsToCall[i];

                if (request.Processed)
                {
                    continue;
                }

                var handle = GetManagerHandle(systemContext, request.MethodId, null);

                if (handle == null)
                {
                    continue;
                }

                request.Processed = true;

                MethodState method;

                lock (Lock)
                {
                    method = handle.Node as MethodState;

                    if (method == null || (method.Parent != null && method.Parent.NodeId != request.ObjectId))
                    {
                        errors[i] = StatusCodes.BadMethodInvalid;
                        continue;
                    }
                }

                var result = results[i] = new CallMethodResult();
                errors[i] = method.Call(systemContext, request.ObjectId, request.InputArguments, result.InputArgumentResults,
                    result.OutputArguments);
            }
        }

        #endregion

        #region History

        /// <summary>
        /// Picks the history-readable variables of this manager (others get
        /// BadHistoryOperationUnsupported) and hands them to the read of the details' kind.
        /// </summary>
        public virtual void HistoryRead(OperationContext context, HistoryReadDetails details, TimestampsToReturn timestampsToReturn,
            bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results,
            IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new Dictionary<NodeId, NodeState>();
            var nodesToProcess = new List<NodeHandle>();

            lock (Lock)
            {
                for (var i = 0; i < nodesToRead.Count; i++)
                {
                    var nodeToRead = nodesToRead[i];

                    if (nodeToRead.Processed)
                    {
                        continue;
                    }

                    var handle = GetManagerHandle(systemContext, nodeToRead.NodeId, cache);

                    if (handle == null)
                    {
                        continue;
                    }

                    nodeToRead.Processed = true;
                    results[i] = new HistoryReadResult { StatusCode = StatusCodes.Good };
                    errors[i] = StatusCodes.BadHistoryOperationUnsupported;

                    if (handle.Node is BaseVariableState variable && (variable.AccessLevel & AccessLevels.HistoryRead) != 0)
                    {
                        handle.Index = i;
                        nodesToProcess.Add(handle);
                    }
                }
            }

            if (nodesToProcess.Count == 0)
            {
                return;
            }

            if (releaseContinuationPoints)
            {
                foreach (var handle in nodesToProcess)
                {
                    errors[handle.Index] = ServiceResult.Good;
                }

                return;
            }

            switch (details)
            {
                case ReadRawModifiedDetails raw:
                    HistoryReadRawModified(systemContext, raw, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
                    break;
                case ReadProcessedDetails processed:
                    HistoryReadProcessed(systemContext, processed, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
                    break;
            }
        }

        protected virtual void HistoryReadRawModified(ServerSystemContext context, ReadRawModifiedDetails details,
            TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results,
            IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            foreach (var handle in nodesToProcess)
            {
                errors[handle.Index] = StatusCodes.BadHistoryOperationUnsupported;
            }
        }

        protected virtual void HistoryReadProcessed(ServerSystemContext context, ReadProcessedDetails details,
            TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results,
            IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            foreach (var handle in nodesToProcess)
            {
                errors[handle.Index] = StatusCodes.BadHistoryOperationUnsupported;
            }
        }

        #endregion

        #region Monitored items

        public virtual void CreateMonitoredItems(OperationContext context, uint subscriptionId, double publishingInterval,
            TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors,
            IList<MonitoringFilterResult> filterResults, IList<IMonitoredItem> monitoredItems, ref long globalIdCounter)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new Dictionary<NodeId, NodeState>();

            lock (Lock)
            {
                for (var i = 0; i < itemsToCreate.Count; i++)
                {
                    var itemToCreate = itemsToCreate[i];

                    if (itemToCreate.Processed)
                    {
                        continue;
                    }

                    var handle = GetManagerHandle(systemContext, itemToCreate.ItemToMonitor.NodeId, cache);

                    if (handle == null)
                    {
                        continue;
                    }

                    itemToCreate.Processed = true;

                    if (!TryParseRange(itemToCreate.ItemToMonitor.IndexRange, out _))
                    {
                        errors[i] = StatusCodes.BadIndexRangeInvalid;
                        continue;
                    }

                    errors[i] = CreateMonitoredItem(systemContext, handle, subscriptionId, publishingInterval,
                        context.DiagnosticsMask, timestampsToReturn, itemToCreate, ref globalIdCounter,
                        out var filterResult, out var monitoredItem);

                    filterResults[i] = filterResult;

                    if (ServiceResult.IsGood(errors[i]))
                    {
                        monitoredItems[i] = monitoredItem;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a data change item on the node's monitored node, queues its initial value and
        /// registers it.
        /// </summary>
        protected virtual ServiceResult CreateMonitoredItem(ServerSystemContext context, NodeHandle handle, uint subscriptionId,
            double publishingInterval, DiagnosticsMasks diagnosticsMasks, TimestampsToReturn timestampsToReturn,
            MonitoredItemCreateRequest itemToCreate, ref long globalIdCounter, out MonitoringFilterResult filterResult,
            out IMonitoredItem monitoredItem)
        {
            filterResult = null;
            monitoredItem = null;

            if (!Attributes.IsValid(handle.Node.NodeClass, itemToCreate.ItemToMonitor.AttributeId))
            {
                return StatusCodes.BadAttributeIdInvalid;
            }

            var node = AddNodeToComponentCache(context, handle, handle.Node);

            if (!MonitoredNodes.TryGetValue(node.NodeId, out var monitoredNode))
            {
                MonitoredNodes[node.NodeId] = monitoredNode = new MonitoredNode2(this, node);
            }

            handle.Node = monitoredNode.Node;
            handle.MonitoredNode = monitoredNode;

            var samplingInterval = itemToCreate.RequestedParameters.SamplingInterval;

            if (samplingInterval < 0)
            {
                samplingInterval = publishingInterval;
            }

            if (itemToCreate.ItemToMonitor.AttributeId == Attributes.Value && handle.Node is BaseVariableState variable &&
                samplingInterval < variable.MinimumSamplingInterval)
            {
                samplingInterval = variable.MinimumSamplingInterval;
            }

            var queueSize = Math.Min(itemToCreate.RequestedParameters.QueueSize, MaxQueueSize);

            var error = ValidateMonitoringFilter(context, handle, itemToCreate.ItemToMonitor.AttributeId, samplingInterval,
                queueSize, itemToCreate.RequestedParameters.Filter, out var filterToUse, out var range, out filterResult);

            if (ServiceResult.IsBad(error))
            {
                return error;
            }

            var id = Utils.IncrementIdentifier(ref globalIdCounter);

            var item = new MonitoredItem(Server, this, handle, subscriptionId, id, itemToCreate.ItemToMonitor, diagnosticsMasks,
                timestampsToReturn, itemToCreate.MonitoringMode, itemToCreate.RequestedParameters.ClientHandle, filterToUse,
                filterToUse, range, samplingInterval, queueSize, itemToCreate.RequestedParameters.DiscardOldest, 0);

            ReadInitialValue(context, handle, item);

            MonitoredItems.Add(id, item);
            monitoredNode.Add(item);
            OnMonitoredItemCreated(context, handle, item);

            monitoredItem = item;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Checks the filter of a new or modified item: only a data change filter on the Value
        /// attribute is supported; a percent deadband needs the engineering range of an analog item.
        /// </summary>
        protected ServiceResult ValidateMonitoringFilter(ServerSystemContext context, NodeHandle handle, uint attributeId,
            double samplingInterval, uint queueSize, ExtensionObject filter, out MonitoringFilter filterToUse, out Range range,
            out MonitoringFilterResult result)
        {
            filterToUse = null;
            range = null;
            result = null;

            if (ExtensionObject.IsNull(filter))
            {
                return ServiceResult.Good;
            }

            if (!(filter.Body is DataChangeFilter dataChangeFilter))
            {
                return StatusCodes.BadMonitoredItemFilterUnsupported;
            }

            if (attributeId != Attributes.Value)
            {
                return StatusCodes.BadFilterNotAllowed;
            }

            if (dataChangeFilter.Trigger < DataChangeTrigger.Status || dataChangeFilter.Trigger > DataChangeTrigger.StatusValueTimestamp ||
                dataChangeFilter.DeadbandType > (uint)DeadbandType.Percent || dataChangeFilter.DeadbandValue < 0)
            {
                return StatusCodes.BadDeadbandFilterInvalid;
            }

            if (dataChangeFilter.DeadbandType == (uint)DeadbandType.Percent)
            {
                // No node here carries an engineering units range.
                return StatusCodes.BadMonitoredItemFilterUnsupported;
            }

            filterToUse = dataChangeFilter;
            return ServiceResult.Good;
        }

        /// <summary>Reads the item's attribute and queues it past the filter as the item's first value.</summary>
        protected void ReadInitialValue(ISystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
            var initialValue = new DataValue
            {
                ServerTimestamp = DateTime.UtcNow,
                StatusCode = StatusCodes.Good
            };

            var error = handle.Node.ReadAttribute(context, monitoredItem.AttributeId, monitoredItem.IndexRange,
                monitoredItem.DataEncoding, initialValue);

            monitoredItem.QueueValue(ServiceResult.IsBad(error) ? null : initialValue, error, true);
        }

        protected virtual void OnMonitoredItemCreated(ServerSystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
        }

        public virtual void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn,
            IList<IMonitoredItem> monitoredItems, IList<MonitoredItemModifyRequest> itemsToModify, IList<ServiceResult> errors,
            IList<MonitoringFilterResult> filterResults)
        {
            var systemContext = SystemContext.Copy(context);
            var modified = new List<IMonitoredItem>();

            lock (Lock)
            {
                for (var i = 0; i < monitoredItems.Count; i++)
                {
                    if (!(monitoredItems[i] is MonitoredItem item) || !ReferenceEquals(item.NodeManager, this))
                    {
                        continue;
                    }

                    var handle = item.ManagerHandle as NodeHandle;
                    var parameters = itemsToModify[i].RequestedParameters;

                    var samplingInterval = parameters.SamplingInterval < 0 ? item.SamplingInterval : parameters.SamplingInterval;

                    if (item.AttributeId == Attributes.Value && handle?.Node is BaseVariableState variable &&
                        samplingInterval < variable.MinimumSamplingInterval)
                    {
                        samplingInterval = variable.MinimumSamplingInterval;
                    }

                    var queueSize = Math.Min(parameters.QueueSize, MaxQueueSize);

                    errors[i] = ValidateMonitoringFilter(systemContext, handle, item.AttributeId, samplingInterval, queueSize,
                        parameters.Filter, out var filterToUse, out _, out var filterResult);

                    filterResults[i] = filterResult;

                    if (ServiceResult.IsBad(errors[i]))
                    {
                        continue;
                    }

                    item.Modify(item.DiagnosticsMasks, timestampsToReturn, parameters.ClientHandle, filterToUse, samplingInterval,
                        queueSize, parameters.DiscardOldest);

                    modified.Add(item);
                }
            }

            OnModifyMonitoredItemsComplete(systemContext, modified);
        }

        protected virtual void OnModifyMonitoredItemsComplete(ServerSystemContext context, IList<IMonitoredItem> monitoredItems)
        {
        }

        public virtual void DeleteMonitoredItems(OperationContext context, IList<IMonitoredItem> monitoredItems,
            IList<bool> processedItems, IList<ServiceResult> errors)
        {
            lock (Lock)
            {
                for (var i = 0; i < monitoredItems.Count; i++)
                {
                    if (processedItems[i] || !(monitoredItems[i] is MonitoredItem item) || !ReferenceEquals(item.NodeManager, this))
                    {
                        continue;
                    }

                    processedItems[i] = true;
                    MonitoredItems.Remove(item.Id);

                    if (item.ManagerHandle is NodeHandle handle && handle.MonitoredNode != null)
                    {
                        var monitoredNode = handle.MonitoredNode;
                        monitoredNode.Remove(item);

                        if (!monitoredNode.HasMonitoredItems &&
                            MonitoredNodes.TryGetValue(monitoredNode.Node.NodeId, out var registered) &&
                            ReferenceEquals(registered, monitoredNode))
                        {
                            MonitoredNodes.Remove(monitoredNode.Node.NodeId);
                        }
                    }

                    errors[i] = ServiceResult.Good;
                }
            }
        }

        #endregion

        private static bool TryParseRange(string text, out NumericRange range)
        {
            try
            {
                range = NumericRange.Parse(text);
                return true;
            }
            catch (ServiceResultException)
            {
                range = NumericRange.Empty;
                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeleteAddressSpace();
            }
        }
    }
}
