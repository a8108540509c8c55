// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// OBJECT IDENTIFIER: the arcs, encoded with the first two joined (40 * a + b) and base 128.
    /// </summary>
    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] _arcs;

        public ObjectIdentifier(uint[] id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            if (id.Length < 2)
                throw new ArgumentException("An object identifier has at least two arcs.", nameof(id));
            _arcs = (uint[])id.Clone();
        }

        /// <summary>
        /// Dotted text such as "1.3.6.1.2.1.1.1.0" (a leading dot is allowed).
        /// </summary>
        public ObjectIdentifier(string text)
            : this(Parse(text))
        {
        }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        public uint[] ToNumerical() => (uint[])_arcs.Clone();

        public byte[] ToBytes()
        {
            var content = new List<byte>();
            AddArc(content, _arcs[0] * 40 + _arcs[1]);
            for (var i = 2; i < _arcs.Length; i++)
                AddArc(content, _arcs[i]);
            return Ber.Tlv((int)TypeCode, content.ToArray());
        }

        internal static ObjectIdentifier Decode(byte[] content)
        {
            var arcs = new List<uint>();
            ulong value = 0;
            foreach (var b in content)
            {
                value = (value << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0)
                    continue;
                if (arcs.Count == 0)
                {
                    var first = (uint)Math.Min(value / 40, 2);
                    arcs.Add(first);
                    arcs.Add((uint)(value - first * 40));
                }
                else
                {
                    arcs.Add((uint)value);
                }
                value = 0;
            }

            if (arcs.Count < 2)
                throw new SnmpException("Truncated object identifier.");
            return new ObjectIdentifier(arcs.ToArray());
        }

        private static void AddArc(List<byte> content, uint arc)
        {
            var chunk = new List<byte> { (byte)(arc & 0x7F) };
            for (arc >>= 7; arc > 0; arc >>= 7)
                chunk.Insert(0, (byte)(0x80 | (arc & 0x7F)));
            content.AddRange(chunk);
        }

        private static uint[] Parse(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            return text.Trim().TrimStart('.').Split('.').Select(x => uint.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        public override string ToString() => string.Join(".", _arcs.Select(x => x.ToString(CultureInfo.InvariantCulture)));

        public bool Equals(ObjectIdentifier other) => !(other is null) && other._arcs.SequenceEqual(_arcs);

        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);

        public override int GetHashCode() => ToString().GetHashCode();

        public static bool operator ==(ObjectIdentifier left, ObjectIdentifier right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ObjectIdentifier left, ObjectIdentifier right) => !(left == right);
    }
}
