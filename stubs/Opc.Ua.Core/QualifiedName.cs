// Plain in-process stand-in for the OPC UA stack: a name qualified by a namespace index.
using System;

namespace Opc.Ua
{
    public class QualifiedName : IEquatable<QualifiedName>
    {
        public QualifiedName(string name) : this(name, 0)
        {
        }

        public QualifiedName(string name, ushort namespaceIndex)
        {
            Name = name;
            NamespaceIndex = namespaceIndex;
        }

        public string Name { get; }

        public ushort NamespaceIndex { get; }

        public static bool IsNull(QualifiedName name) => name == null || string.IsNullOrEmpty(name.Name);

        public static implicit operator QualifiedName(string name) => name == null ? null : new QualifiedName(name);

        public bool Equals(QualifiedName other) =>
            other is not null && NamespaceIndex == other.NamespaceIndex && string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is QualifiedName other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(NamespaceIndex, Name);

        public static bool operator ==(QualifiedName a, QualifiedName b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(QualifiedName a, QualifiedName b) => !(a == b);

        public override string ToString() => NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name;
    }
}
