// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// A community-based SNMP message (v1 or v2c): version, community and one PDU.
    /// </summary>
    public interface ISnmpMessage
    {
        VersionCode Version { get; }

        OctetString Community();

        ISnmpPdu Pdu();

        /// <summary>
        /// The BER encoding of the whole message, ready for a UDP datagram.
        /// </summary>
        byte[] ToBytes();
    }
}
