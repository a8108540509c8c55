// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Net;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// A request that failed at the agent named by Agent.
    /// </summary>
    public class OperationException : SnmpException
    {
        public OperationException(string message)
            : base(message)
        {
        }

        public IPAddress Agent { get; protected set; }

        public static OperationException Create(string message, IPAddress agent)
        {
            return new OperationException(message) { Agent = agent };
        }

        public override string ToString() => $"OperationException: {Message}; agent: {Agent}";
    }
}
