// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// One SNMP value (or PDU) with its BER type.
    /// </summary>
    public interface ISnmpData
    {
        SnmpType TypeCode { get; }

        /// <summary>
        /// The BER encoding: type, length and contents.
        /// </summary>
        byte[] ToBytes();
    }
}
