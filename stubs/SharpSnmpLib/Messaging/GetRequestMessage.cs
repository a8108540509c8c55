// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// GetRequest: asks the agent for the values of the variables.
    /// </summary>
    public sealed class GetRequestMessage : CommunityMessage
    {
        public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
            : base(version, community, new GetRequestPdu(requestId, 0, 0, variables))
        {
        }

        internal GetRequestMessage(VersionCode version, OctetString community, GetRequestPdu pdu)
            : base(version, community, pdu)
        {
        }
    }
}
