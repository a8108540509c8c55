// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Raises MessageReceived for SNMPv2 traps.
    /// </summary>
    public sealed class TrapV2MessageHandler : IMessageHandler
    {
        public event EventHandler<TrapV2MessageReceivedEventArgs> MessageReceived;

        public ISnmpMessage Handle(ISnmpMessage message, IPEndPoint sender, ObjectStore store)
        {
            if (!(message is TrapV2Message trap))
                return null;

            MessageReceived?.Invoke(this, new TrapV2MessageReceivedEventArgs(sender, trap));
            return null;
        }
    }
}
