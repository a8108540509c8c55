// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// InformRequest-PDU.
    /// </summary>
    public sealed class InformRequestPdu : PduBase
    {
        internal InformRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.InformRequestPdu;
    }
}
