// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// SetRequest-PDU.
    /// </summary>
    public sealed class SetRequestPdu : PduBase
    {
        public SetRequestPdu(int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
            : base(requestId, errorStatus, errorIndex, variables)
        {
        }

        internal SetRequestPdu(byte[] content)
            : base(content)
        {
        }

        public override SnmpType TypeCode => SnmpType.SetRequestPdu;
    }
}
