// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Linq;
using System.Net;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// IpAddress: four octets of an IPv4 address.
    /// </summary>
    public sealed class IP : ISnmpData, IEquatable<IP>
    {
        private readonly byte[] _raw;

        public IP(string ip)
            : this(IPAddress.Parse(ip))
        {
        }

        public IP(IPAddress ip)
            : this(ip.GetAddressBytes())
        {
        }

        public IP(byte[] raw)
        {
            if (raw == null || raw.Length != 4)
                throw new ArgumentException("IpAddress has four octets.", nameof(raw));
            _raw = (byte[])raw.Clone();
        }

        public SnmpType TypeCode => SnmpType.IPAddress;

        public IPAddress ToIPAddress() => new IPAddress(_raw);

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, _raw);

        public override string ToString() => ToIPAddress().ToString();

        public bool Equals(IP other) => other != null && other._raw.SequenceEqual(_raw);

        public override bool Equals(object obj) => Equals(obj as IP);

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
