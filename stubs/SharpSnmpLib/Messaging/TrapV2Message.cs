// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SNMPv2 trap: sysUpTime.0 and snmpTrapOID.0 lead the variables.
    /// </summary>
    public sealed class TrapV2Message : CommunityMessage
    {
        internal TrapV2Message(VersionCode version, OctetString community, TrapV2Pdu pdu)
            : base(version, community, pdu)
        {
        }
    }
}
