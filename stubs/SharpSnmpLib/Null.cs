// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// NULL, the value of a variable in a get request.
    /// </summary>
    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.Null;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, new byte[0]);

        public override string ToString() => "Null";
    }
}
