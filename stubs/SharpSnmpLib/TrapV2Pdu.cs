// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// SNMPv2-Trap-PDU.
    /// </summary>
    public sealed class TrapV2Pdu : PduBase
    {
        internal TrapV2Pdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.TrapV2Pdu;
    }
}
