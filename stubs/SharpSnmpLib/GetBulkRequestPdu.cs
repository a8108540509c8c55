// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// GetBulkRequest-PDU (error status and index hold non-repeaters and max-repetitions).
    /// </summary>
    public sealed class GetBulkRequestPdu : PduBase
    {
        internal GetBulkRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.GetBulkRequestPdu;
    }
}
