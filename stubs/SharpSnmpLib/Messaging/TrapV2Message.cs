// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SNMPv2 trap: its OID is Enterprise; its variables are those after sysUpTime.0 and snmpTrapOID.0.
    /// </summary>
    public sealed class TrapV2Message : CommunityMessage
    {
        internal TrapV2Message(VersionCode version, OctetString community, TrapV2Pdu pdu)
            : base(version, community, pdu)
        {
        }

        /// <summary>
        /// The trap's OID (the value of snmpTrapOID.0).
        /// </summary>
        public ObjectIdentifier Enterprise => ((TrapV2Pdu)Pdu()).Enterprise;
    }
}
