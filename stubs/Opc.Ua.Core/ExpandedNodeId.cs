// Plain in-process stand-in for the OPC UA stack: a node identifier that may name a node on another
// server; in-process only local ids (server index 0) occur.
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

        public string NamespaceUri { get; set; }

        public uint ServerIndex { get; set; }

        public bool IsNull => InnerNodeId.IsNullNodeId && string.IsNullOrEmpty(NamespaceUri);

        public static implicit operator ExpandedNodeId(NodeId nodeId) => nodeId == null ? null : new ExpandedNodeId(nodeId);

        /// <summary>The local node id; null when the node lives on another server.</summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            if (nodeId == null || nodeId.ServerIndex != 0)
            {
                return null;
            }

            if (string.IsNullOrEmpty(nodeId.NamespaceUri) || namespaceTable == null)
            {
                return nodeId.InnerNodeId;
            }

            var index = namespaceTable.GetIndex(nodeId.NamespaceUri);

            if (index < 0)
            {
                return null;
            }

            var inner = nodeId.InnerNodeId;

            switch (inner.IdType)
            {
                case IdType.Numeric: return new NodeId((uint)inner.Identifier, (ushort)index);
                case IdType.String: return new NodeId((string)inner.Identifier, (ushort)index);
                case IdType.Guid: return new NodeId((Guid)inner.Identifier, (ushort)index);
                default: return new NodeId((byte[])inner.Identifier, (ushort)index);
            }
        }

        public bool Equals(ExpandedNodeId other) =>
            other is not null && ServerIndex == other.ServerIndex && NamespaceUri == other.NamespaceUri && InnerNodeId == other.InnerNodeId;

        public override bool Equals(object obj) => obj is ExpandedNodeId other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(InnerNodeId, NamespaceUri, ServerIndex);

        public override string ToString() =>
            (ServerIndex != 0 ? "svr=" + ServerIndex + ";" : string.Empty) +
            (string.IsNullOrEmpty(NamespaceUri) ? string.Empty : "nsu=" + NamespaceUri + ";") +
            InnerNodeId;
    }
}
