// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// OCTET STRING; text is read and written as UTF-8.
    /// </summary>
    public sealed class OctetString : ISnmpData, IEquatable<OctetString>
    {
        private readonly byte[] _raw;

        public OctetString(string content)
            : this(Encoding.UTF8.GetBytes(content ?? throw new ArgumentNullException(nameof(content))))
        {
        }

        public OctetString(byte[] raw)
        {
            _raw = raw ?? throw new ArgumentNullException(nameof(raw));
        }

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, _raw);

        public string ToHexString() => string.Concat(_raw.Select(b => b.ToString("X2")));

        public override string ToString() => Encoding.UTF8.GetString(_raw);

        public bool Equals(OctetString other) => !(other is null) && other._raw.SequenceEqual(_raw);

        public override bool Equals(object obj) => Equals(obj as OctetString);

        public override int GetHashCode() => ToHexString().GetHashCode();

        public static bool operator ==(OctetString left, OctetString right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(OctetString left, OctetString right) => !(left == right);
    }
}
