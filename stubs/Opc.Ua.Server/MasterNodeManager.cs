// Plain in-process stand-in for the OPC UA server library: the node manager of a server that builds
// the address space of all its node managers (the core one with the standard folders first) and hands
// each service request to them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    public class MasterNodeManager
    {
        private readonly IServerInternal _server;
        private readonly List<CustomNodeManager2> _nodeManagers = new List<CustomNodeManager2>();

        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri,
            params INodeManager[] additionalManagers)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));

            if (!string.IsNullOrEmpty(dynamicNamespaceUri))
            {
                server.NamespaceUris.GetIndexOrAppend(dynamicNamespaceUri);
            }

            _nodeManagers.Add(new CoreNodeManager(server));

            foreach (var nodeManager in additionalManagers ?? Array.Empty<INodeManager>())
            {
                _nodeManagers.Add(nodeManager as CustomNodeManager2 ?? throw new NotSupportedException(
                    "The in-process server serves node managers derived from CustomNodeManager2."));
            }
        }

        /// <summary>Creates each manager's address space, then links the references between managers.</summary>
        internal void Startup()
        {
            var externalReferences = new Dictionary<NodeId, IList<IReference>>();

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.CreateAddressSpace(externalReferences);
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.AddReferences(externalReferences);
            }
        }

        internal void Shutdown()
        {
            foreach (var nodeManager in _nodeManagers)
            {
                try
                {
                    nodeManager.DeleteAddressSpace();
                }
                catch (Exception)
                {
                    // One failing manager must not keep the others from shutting down.
                }
            }
        }

        internal void RemoveReferences(List<LocalReference> referencesToRemove)
        {
            foreach (var reference in referencesToRemove)
            {
                foreach (var nodeManager in _nodeManagers)
                {
                    nodeManager.RemoveReference(reference);
                }
            }
        }

        #region Services

        internal void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values,
            IList<ServiceResult> errors)
        {
            foreach (var nodeToRead in nodesToRead)
            {
                nodeToRead.Processed = false;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.Read(context, maxAge, nodesToRead, values, errors);
            }
        }

        internal void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            foreach (var nodeToWrite in nodesToWrite)
            {
                nodeToWrite.Processed = false;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.Write(context, nodesToWrite, errors);
            }
        }

        internal void HistoryRead(OperationContext context, HistoryReadDetails details, TimestampsToReturn timestampsToReturn,
            bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results,
            IList<ServiceResult> errors)
        {
            foreach (var nodeToRead in nodesToRead)
            {
                nodeToRead.Processed = false;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.HistoryRead(context, details, timestampsToReturn, releaseContinuationPoints, nodesToRead, results, errors);
            }
        }

        internal void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results,
            IList<ServiceResult> errors)
        {
            foreach (var request in methodsToCall)
            {
                request.Processed = false;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.Call(context, methodsToCall, results, errors);
            }
        }

        /// <summary>The references of a node as descriptions, with the target attributes filled in.</summary>
        internal StatusCode Browse(OperationContext context, ViewDescription view, BrowseDescription nodeToBrowse,
            ReferenceDescriptionCollection results)
        {
            var references = new List<IReference>();
            var systemContext = _server.DefaultSystemContext.Copy(context);

            if (!_nodeManagers.Any(x => x.Browse(systemContext, view, nodeToBrowse, references)))
            {
                return StatusCodes.BadNodeIdUnknown;
            }

            foreach (var reference in references)
            {
                var description = new ReferenceDescription
                {
                    ReferenceTypeId = reference.ReferenceTypeId,
                    IsForward = !reference.IsInverse,
                    NodeId = reference.TargetId
                };

                var target = (reference as NodeStateReference)?.Target ??
                             FindNode(systemContext, ExpandedNodeId.ToNodeId(reference.TargetId, _server.NamespaceUris));

                if (target != null)
                {
                    description.NodeId = target.NodeId;
                    description.BrowseName = target.BrowseName;
                    description.DisplayName = target.DisplayName;
                    description.NodeClass = target.NodeClass;
                    description.TypeDefinition = (target as BaseInstanceState)?.TypeDefinitionId;
                }

                if (nodeToBrowse.NodeClassMask != 0 && ((uint)description.NodeClass & nodeToBrowse.NodeClassMask) == 0)
                {
                    continue;
                }

                results.Add(description);
            }

            return StatusCodes.Good;
        }

        /// <summary>Follows each path's browse names from its starting node.</summary>
        internal BrowsePathResultCollection TranslateBrowsePathsToNodeIds(OperationContext context, BrowsePathCollection browsePaths)
        {
            var results = new BrowsePathResultCollection();

            foreach (var browsePath in browsePaths)
            {
                var result = new BrowsePathResult { StatusCode = StatusCodes.Good };
                results.Add(result);

                var elements = browsePath.RelativePath?.Elements ?? new RelativePathElementCollection();

                if (elements.Count == 0 || elements.Any(x => QualifiedName.IsNull(x.TargetName)))
                {
                    result.StatusCode = StatusCodes.BadBrowseNameInvalid;
                    continue;
                }

                var current = new List<NodeId> { browsePath.StartingNode };

                foreach (var element in elements)
                {
                    var next = new List<NodeId>();

                    foreach (var nodeId in current)
                    {
                        var references = new ReferenceDescriptionCollection();
                        var description = new BrowseDescription
                        {
                            NodeId = nodeId,
                            BrowseDirection = element.IsInverse ? BrowseDirection.Inverse : BrowseDirection.Forward,
                            ReferenceTypeId = element.ReferenceTypeId,
                            IncludeSubtypes = element.IncludeSubtypes
                        };

                        if (StatusCode.IsBad(Browse(context, null, description, references)))
                        {
                            continue;
                        }

                        foreach (var reference in references)
                        {
                            var targetId = ExpandedNodeId.ToNodeId(reference.NodeId, _server.NamespaceUris);

                            if (targetId != null && reference.BrowseName == element.TargetName && !next.Contains(targetId))
                            {
                                next.Add(targetId);
                            }
                        }
                    }

                    current = next;

                    if (current.Count == 0)
                    {
                        break;
                    }
                }

                if (current.Count == 0)
                {
                    result.StatusCode = StatusCodes.BadNoMatch;
                    continue;
                }

                foreach (var nodeId in current)
                {
                    result.Targets.Add(new BrowsePathTarget { TargetId = nodeId, RemainingPathIndex = uint.MaxValue });
                }
            }

            return results;
        }

        internal void CreateMonitoredItems(OperationContext context, uint subscriptionId, double publishingInterval,
            TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors,
            IList<MonitoringFilterResult> filterResults, IList<IMonitoredItem> monitoredItems, ref long globalIdCounter)
        {
            foreach (var itemToCreate in itemsToCreate)
            {
                itemToCreate.Processed = false;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.CreateMonitoredItems(context, subscriptionId, publishingInterval, timestampsToReturn, itemsToCreate,
                    errors, filterResults, monitoredItems, ref globalIdCounter);
            }
        }

        internal void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn,
            IList<IMonitoredItem> monitoredItems, IList<MonitoredItemModifyRequest> itemsToModify, IList<ServiceResult> errors,
            IList<MonitoringFilterResult> filterResults)
        {
            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.ModifyMonitoredItems(context, timestampsToReturn, monitoredItems, itemsToModify, errors, filterResults);
            }
        }

        internal void DeleteMonitoredItems(OperationContext context, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors)
        {
            var processed = new bool[monitoredItems.Count];

            foreach (var nodeManager in _nodeManagers)
            {
                nodeManager.DeleteMonitoredItems(context, monitoredItems, processed, errors);
            }
        }

        #endregion

        private NodeState FindNode(ServerSystemContext systemContext, NodeId nodeId)
        {
            if (nodeId == null)
            {
                return null;
            }

            foreach (var nodeManager in _nodeManagers)
            {
                var node = nodeManager.FindNode(systemContext, nodeId);

                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
