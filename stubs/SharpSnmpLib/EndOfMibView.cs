// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// endOfMibView exception value of a v2c response.
    /// </summary>
    public sealed class EndOfMibView : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.EndOfMibView;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, new byte[0]);

        public override string ToString() => "EndOfMibView";
    }
}
