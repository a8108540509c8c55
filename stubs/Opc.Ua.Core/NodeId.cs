// Plain in-process stand-in for the OPC UA stack: a node identifier (namespace index plus a numeric,
// string, GUID or opaque identifier), compared by value.
using System;
using System.Globalization;
using System.Linq;

namespace Opc.Ua
{
    public class NodeId : IEquatable<NodeId>
    {
        public static readonly NodeId Null = new NodeId();

        public NodeId()
        {
            IdType = IdType.Numeric;
            Identifier = 0u;
        }

        public NodeId(uint value) : this(value, 0)
        {
        }

        public NodeId(uint value, ushort namespaceIndex)
        {
            IdType = IdType.Numeric;
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(string value, ushort namespaceIndex)
        {
            IdType = IdType.String;
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(Guid value, ushort namespaceIndex)
        {
            IdType = IdType.Guid;
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(byte[] value, ushort namespaceIndex)
        {
            IdType = IdType.Opaque;
            Identifier = value == null ? null : (byte[])value.Clone();
            NamespaceIndex = namespaceIndex;
        }

        public ushort NamespaceIndex { get; }

        public IdType IdType { get; }

        /// <summary>uint, string, Guid or byte[], after <see cref="IdType"/>.</summary>
        public object Identifier { get; }

        public bool IsNullNodeId
        {
            get
            {
                if (NamespaceIndex != 0)
                {
                    return false;
                }

                switch (IdType)
                {
                    case IdType.Numeric: return (uint)Identifier == 0;
                    case IdType.String: return string.IsNullOrEmpty((string)Identifier);
                    case IdType.Guid: return (Guid)Identifier == Guid.Empty;
                    default: return Identifier == null || ((byte[])Identifier).Length == 0;
                }
            }
        }

        public static bool IsNull(NodeId nodeId) => nodeId == null || nodeId.IsNullNodeId;

        public override string ToString()
        {
            string id;
            char kind;

            switch (IdType)
            {
                case IdType.Numeric:
                    kind = 'i';
                    id = ((uint)Identifier).ToString(CultureInfo.InvariantCulture);
                    break;
                case IdType.String:
                    kind = 's';
                    id = (string)Identifier;
                    break;
                case IdType.Guid:
                    kind = 'g';
                    id = ((Guid)Identifier).ToString();
                    break;
                default:
                    kind = 'b';
                    id = Identifier == null ? string.Empty : Convert.ToBase64String((byte[])Identifier);
                    break;
            }

            return NamespaceIndex == 0 ? kind + "=" + id : "ns=" + NamespaceIndex.ToString(CultureInfo.InvariantCulture) + ";" + kind + "=" + id;
        }

        public bool Equals(NodeId other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other is null)
            {
                return false;
            }

            // All null ids are the same node.
            if (IsNullNodeId && other.IsNullNodeId)
            {
                return true;
            }

            if (NamespaceIndex != other.NamespaceIndex || IdType != other.IdType)
            {
                return false;
            }

            if (IdType == IdType.Opaque)
            {
                var a = (byte[])Identifier;
                var b = (byte[])other.Identifier;
                return a == null || b == null ? a == b : a.SequenceEqual(b);
            }

            return Equals(Identifier, other.Identifier);
        }

        public override bool Equals(object obj) => obj is NodeId other && Equals(other);

        public override int GetHashCode()
        {
            if (IsNullNodeId)
            {
                return 0;
            }

            int hash;

            if (IdType == IdType.Opaque)
            {
                hash = 17;

                foreach (var b in (byte[])Identifier)
                {
                    hash = hash * 31 + b;
                }
            }
            else
            {
                hash = Identifier.GetHashCode();
            }

            return HashCode.Combine(NamespaceIndex, IdType, hash);
        }

        public static bool operator ==(NodeId a, NodeId b)
        {
            if (a is null)
            {
                return b is null;
            }

            return a.Equals(b);
        }

        public static bool operator !=(NodeId a, NodeId b) => !(a == b);
    }
}
