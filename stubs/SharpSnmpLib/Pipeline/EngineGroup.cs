// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Engine state of an SNMP engine (SNMPv3 engine id, boots and time); v1 and v2c need none of it.
    /// </summary>
    public sealed class EngineGroup
    {
    }
}
