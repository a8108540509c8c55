// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Globalization;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Counter64, an unsigned 64-bit counter.
    /// </summary>
    public sealed class Counter64 : ISnmpData, IEquatable<Counter64>
    {
        private readonly ulong _value;

        public Counter64(ulong value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Counter64;

        public ulong ToUInt64() => _value;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.UnsignedContent(_value));

        public bool Equals(Counter64 other) => other != null && other._value == _value;

        public override bool Equals(object obj) => Equals(obj as Counter64);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
