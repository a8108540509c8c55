// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// GetRequest-PDU.
    /// </summary>
    public sealed class GetRequestPdu : PduBase
    {
        public GetRequestPdu(int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
            : base(requestId, errorStatus, errorIndex, variables)
        {
        }

        internal GetRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.GetRequestPdu;
    }
}
