// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Opaque: arbitrary BER data wrapped as octets.
    /// </summary>
    public sealed class Opaque : ISnmpData
    {
        private readonly byte[] _raw;

        public Opaque(byte[] raw)
        {
            _raw = raw ?? new byte[0];
        }

        public SnmpType TypeCode => SnmpType.Opaque;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, _raw);
    }
}
