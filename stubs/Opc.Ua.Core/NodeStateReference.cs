// Plain in-process stand-in for the OPC UA stack: a reference that may hold its target node state.
namespace Opc.Ua
{
    public class NodeStateReference : IReference
    {
        public NodeStateReference(NodeId referenceTypeId, bool isInverse, NodeState target)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            Target = target;
            TargetId = target?.NodeId;
        }

        public NodeStateReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId ReferenceTypeId { get; }

        public bool IsInverse { get; }

        public ExpandedNodeId TargetId { get; }

        /// <summary>The target node, when it is known to the node that holds the reference.</summary>
        public NodeState Target { get; }
    }
}
