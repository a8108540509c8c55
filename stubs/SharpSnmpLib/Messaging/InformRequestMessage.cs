// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// InformRequest: a notification the receiver confirms with a response.
    /// </summary>
    public sealed class InformRequestMessage : CommunityMessage
    {
        internal InformRequestMessage(VersionCode version, OctetString community, InformRequestPdu pdu)
            : base(version, community, pdu)
        {
        }

        public int RequestId => Pdu().RequestId.ToInt32();

        public IList<Variable> Variables => Pdu().Variables;
    }
}
