// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Handles one received message; returns the reply to send back, or null.
    /// </summary>
    public interface IMessageHandler
    {
        ISnmpMessage Handle(ISnmpMessage message, IPEndPoint sender, ObjectStore store);
    }
}
