// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Decides whether a received message is let through (by community, for example).
    /// </summary>
    public interface IMembershipProvider
    {
        bool AuthenticateRequest(ISnmpMessage message);
    }
}
