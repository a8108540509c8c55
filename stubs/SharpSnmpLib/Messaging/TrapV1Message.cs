// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SNMPv1 trap.
    /// </summary>
    public sealed class TrapV1Message : CommunityMessage
    {
        public TrapV1Message(VersionCode version, IPAddress agent, OctetString community, ObjectIdentifier enterprise,
            int generic, int specific, uint time, IList<Variable> variables)
            : base(version, community, new TrapV1Pdu(enterprise, new IP(agent), new Integer32(generic), new Integer32(specific), new TimeTicks(time), variables))
        {
        }

        internal TrapV1Message(VersionCode version, OctetString community, TrapV1Pdu pdu)
            : base(version, community, pdu)
        {
        }

        private TrapV1Pdu TrapPdu => (TrapV1Pdu)Pdu();

        public ObjectIdentifier Enterprise => TrapPdu.Enterprise;

        public IPAddress AgentAddress => TrapPdu.AgentAddress.ToIPAddress();

        public int Generic => TrapPdu.Generic.ToInt32();

        public int Specific => TrapPdu.Specific.ToInt32();

        public uint TimeStamp => TrapPdu.TimeStamp.ToUInt32();

        public IList<Variable> Variables => TrapPdu.Variables;
    }
}
