// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Raises MessageReceived for inform requests, each confirmed with a response carrying its variables.
    /// </summary>
    public sealed class InformRequestMessageHandler : IMessageHandler
    {
        public event EventHandler<InformRequestMessageReceivedEventArgs> MessageReceived;

        public ISnmpMessage Handle(ISnmpMessage message, IPEndPoint sender, ObjectStore store)
        {
            if (!(message is InformRequestMessage inform))
                return null;

            MessageReceived?.Invoke(this, new InformRequestMessageReceivedEventArgs(sender, inform));
            return new ResponseMessage(inform.RequestId, inform.Version, inform.Community(), ErrorCode.NoError, 0, inform.Variables);
        }
    }
}
