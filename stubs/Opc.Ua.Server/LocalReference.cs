// Plain in-process stand-in for the OPC UA server library: a reference held by a node of another node
// manager, to be removed when its target node is deleted.
namespace Opc.Ua.Server
{
    public struct LocalReference
    {
        public LocalReference(NodeId sourceId, NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            SourceId = sourceId;
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId SourceId { get; }

        public NodeId ReferenceTypeId { get; }

        public bool IsInverse { get; }

        public ExpandedNodeId TargetId { get; }
    }
}
