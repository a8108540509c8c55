// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// noSuchInstance exception value of a v2c response.
    /// </summary>
    public sealed class NoSuchInstance : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.NoSuchInstance;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, new byte[0]);

        public override string ToString() => "NoSuchInstance";
    }
}
