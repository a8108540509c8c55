// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// GetNextRequest-PDU.
    /// </summary>
    public sealed class GetNextRequestPdu : PduBase
    {
        public GetNextRequestPdu(int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
            : base(requestId, errorStatus, errorIndex, variables)
        {
        }

        internal GetNextRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.GetNextRequestPdu;
    }
}
