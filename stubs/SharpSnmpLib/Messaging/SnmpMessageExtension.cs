// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib.Messaging
{
    public static class SnmpMessageExtension
    {
        /// <summary>
        /// The type of the message's PDU.
        /// </summary>
        public static SnmpType TypeCode(this ISnmpMessage message) => message.Pdu().TypeCode;

        /// <summary>
        /// The request id that pairs a request with its response.
        /// </summary>
        public static int MessageId(this ISnmpMessage message) => message.Pdu().RequestId.ToInt32();

        /// <summary>
        /// The variable bindings of the message's PDU.
        /// </summary>
        public static IList<Variable> Variables(this ISnmpMessage message) => message.Pdu().Variables;
    }
}
