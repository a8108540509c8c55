// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SNMPv2 trap: sysUpTime.0 and snmpTrapOID.0 lead the variables.
    /// </summary>
    public sealed class TrapV2Message : CommunityMessage
    {
        public TrapV2Message(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
            : base(version, community, new TrapV2Pdu(requestId, 0, 0, variables))
        {
        }

        internal TrapV2Message(VersionCode version, OctetString community, TrapV2Pdu pdu)
            : base(version, community, pdu)
        {
        }

        public int RequestId => Pdu().RequestId.ToInt32();

        public IList<Variable> Variables => Pdu().Variables;

        /// <summary>
        /// The trap's identity, the value of snmpTrapOID.0 (1.3.6.1.6.3.1.1.4.1.0).
        /// </summary>
        public ObjectIdentifier Enterprise => Variables.FirstOrDefault(x => x.Id == SnmpTrapOid)?.Data as ObjectIdentifier;

        private static readonly ObjectIdentifier SnmpTrapOid = new ObjectIdentifier("1.3.6.1.6.3.1.1.4.1.0");
    }
}
