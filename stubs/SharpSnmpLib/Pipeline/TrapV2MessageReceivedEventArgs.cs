// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    public sealed class TrapV2MessageReceivedEventArgs : EventArgs
    {
        public TrapV2MessageReceivedEventArgs(IPEndPoint sender, TrapV2Message message)
        {
            Sender = sender;
            TrapV2Message = message;
        }

        public IPEndPoint Sender { get; }

        public TrapV2Message TrapV2Message { get; }
    }
}
