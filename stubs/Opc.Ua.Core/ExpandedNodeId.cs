// Plain in-process stand-in for the OPC UA stack: a node identifier that may name a node on another
// server; in-process only local ids occur.
using System;

namespace Opc.Ua
{
    public class ExpandedNodeId : IEquatable<ExpandedNodeId>
    {
        public static readonly ExpandedNodeId Null = new ExpandedNodeId(NodeId.Null);

        public ExpandedNodeId(NodeId nodeId)
        {
            InnerNodeId = nodeId ?? NodeId.Null;
        }

        public NodeId InnerNodeId { get; }

        public static implicit operator ExpandedNodeId(NodeId nodeId) => nodeId == null ? null : new ExpandedNodeId(nodeId);

        /// <summary>The local node id.</summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable) => nodeId?.InnerNodeId;

        public bool Equals(ExpandedNodeId other) => other is not null && InnerNodeId == other.InnerNodeId;

        public override bool Equals(object obj) => obj is ExpandedNodeId other && Equals(other);

        public override int GetHashCode() => InnerNodeId.GetHashCode();

        public override string ToString() => InnerNodeId.ToString();
    }
}
