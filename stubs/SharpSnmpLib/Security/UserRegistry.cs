// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib.Security
{
    /// <summary>
    /// The SNMPv3 users known to a parser. v1 and v2c messages need none, so it stays empty here.
    /// </summary>
    public sealed class UserRegistry
    {
    }
}
