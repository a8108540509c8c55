// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Response: the agent's answer with error status, error index and variables.
    /// </summary>
    public sealed class ResponseMessage : CommunityMessage
    {
        public ResponseMessage(int requestId, VersionCode version, OctetString community, ErrorCode error, int index, IList<Variable> variables)
            : base(version, community, new ResponsePdu(requestId, (int)error, index, variables))
        {
        }

        internal ResponseMessage(VersionCode version, OctetString community, ResponsePdu pdu)
            : base(version, community, pdu)
        {
        }

        public ErrorCode ErrorStatus => (ErrorCode)Pdu().ErrorStatus.ToInt32();
    }
}
