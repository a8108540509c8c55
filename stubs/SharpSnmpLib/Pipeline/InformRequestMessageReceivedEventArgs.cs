// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    public sealed class InformRequestMessageReceivedEventArgs : EventArgs
    {
        public InformRequestMessageReceivedEventArgs(IPEndPoint sender, InformRequestMessage message)
        {
            Sender = sender;
            InformRequestMessage = message;
        }

        public IPEndPoint Sender { get; }

        public InformRequestMessage InformRequestMessage { get; }
    }
}
