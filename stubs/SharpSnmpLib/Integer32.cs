// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Globalization;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// INTEGER, a signed 32-bit value.
    /// </summary>
    public sealed class Integer32 : ISnmpData, IEquatable<Integer32>
    {
        private readonly int _value;

        public Integer32(int value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Integer32;

        public int ToInt32() => _value;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.SignedContent(_value));

        public bool Equals(Integer32 other) => other != null && other._value == _value;

        public override bool Equals(object obj) => Equals(obj as Integer32);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
