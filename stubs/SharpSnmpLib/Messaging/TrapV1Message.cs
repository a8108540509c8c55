// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// SNMPv1 trap.
    /// </summary>
    public sealed class TrapV1Message : CommunityMessage
    {
        internal TrapV1Message(VersionCode version, OctetString community, TrapV1Pdu pdu)
            : base(version, community, pdu)
        {
        }

        public ObjectIdentifier Enterprise => ((TrapV1Pdu)Pdu()).Enterprise;
    }
}
