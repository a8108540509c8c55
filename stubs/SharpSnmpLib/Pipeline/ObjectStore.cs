// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// The objects an agent pipeline serves; a trap receiver keeps it empty.
    /// </summary>
    public sealed class ObjectStore
    {
    }
}
