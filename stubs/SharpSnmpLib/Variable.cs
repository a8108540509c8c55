// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// A variable binding: an object identifier and its value (NULL in a get request).
    /// </summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id)
            : this(id, new Null())
        {
        }

        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }

        internal byte[] ToBytes() => Ber.Tlv((int)SnmpType.Sequence, Ber.Concat(new[] { Id.ToBytes(), Data.ToBytes() }));

        public override string ToString() => $"Variable: Id: {Id}; Data: {Data}";
    }
}
