// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SetRequest: writes the values of the variables.
    /// </summary>
    public sealed class SetRequestMessage : CommunityMessage
    {
        public SetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
            : base(version, community, new SetRequestPdu(requestId, 0, 0, variables))
        {
        }

        internal SetRequestMessage(VersionCode version, OctetString community, SetRequestPdu pdu)
            : base(version, community, pdu)
        {
        }
    }
}
