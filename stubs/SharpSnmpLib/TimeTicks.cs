// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// TimeTicks: hundredths of a second as an unsigned 32-bit value.
    /// </summary>
    public sealed class TimeTicks : ISnmpData, IEquatable<TimeTicks>
    {
        private readonly uint _value;

        public TimeTicks(uint value)
        {
            _value = value;
        }

        public TimeTicks(TimeSpan value)
        {
            _value = (uint)(value.Ticks / 100000L);
        }

        public SnmpType TypeCode => SnmpType.TimeTicks;

        public uint ToUInt32() => _value;

        public TimeSpan ToTimeSpan() => TimeSpan.FromTicks(_value * 100000L);

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.UnsignedContent(_value));

        public bool Equals(TimeTicks other) => other != null && other._value == _value;

        public override bool Equals(object obj) => Equals(obj as TimeTicks);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => ToTimeSpan().ToString();
    }
}
