// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Net;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// The agent answered with a non-zero error status; Body holds the answer.
    /// </summary>
    public class ErrorException : OperationException
    {
        public ErrorException(string message)
            : base(message)
        {
        }

        public ISnmpMessage Body { get; private set; }

        public static ErrorException Create(string message, IPAddress agent, ISnmpMessage body)
        {
            return new ErrorException(message) { Agent = agent, Body = body };
        }

        public override string ToString()
        {
            var pdu = Body?.Pdu();
            return pdu == null
                ? $"ErrorException: {Message}; agent: {Agent}"
                : $"ErrorException: {Message}; agent: {Agent}; status: {(Lextm.SharpSnmpLib.ErrorCode)pdu.ErrorStatus.ToInt32()}; index: {pdu.ErrorIndex}";
        }
    }
}
