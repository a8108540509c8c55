// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// GetBulkRequest-PDU (error status and index hold non-repeaters and max-repetitions).
    /// </summary>
    public sealed class GetBulkRequestPdu : PduBase
    {
        public GetBulkRequestPdu(int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
            : base(requestId, errorStatus, errorIndex, variables)
        {
        }

        internal GetBulkRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.GetBulkRequestPdu;
    }
}
