// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Globalization;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Counter32, an unsigned 32-bit counter.
    /// </summary>
    public sealed class Counter32 : ISnmpData, IEquatable<Counter32>
    {
        private readonly uint _value;

        public Counter32(uint value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Counter32;

        public uint ToUInt32() => _value;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.UnsignedContent(_value));

        public bool Equals(Counter32 other) => other != null && other._value == _value;

        public override bool Equals(object obj) => Equals(obj as Counter32);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
