// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Globalization;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Gauge32 (also sent for Unsigned32).
    /// </summary>
    public sealed class Gauge32 : ISnmpData, IEquatable<Gauge32>
    {
        private readonly uint _value;

        public Gauge32(uint value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Gauge32;

        public uint ToUInt32() => _value;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.UnsignedContent(_value));

        public bool Equals(Gauge32 other) => other != null && other._value == _value;

        public override bool Equals(object obj) => Equals(obj as Gauge32);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
