// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Raises MessageReceived for SNMPv1 traps.
    /// </summary>
    public sealed class TrapV1MessageHandler : IMessageHandler
    {
        public event EventHandler<TrapV1MessageReceivedEventArgs> MessageReceived;

        public ISnmpMessage Handle(ISnmpMessage message, IPEndPoint sender, ObjectStore store)
        {
            if (!(message is TrapV1Message trap))
                return null;

            MessageReceived?.Invoke(this, new TrapV1MessageReceivedEventArgs(sender, trap));
            return null;
        }
    }
}
