// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Runs a received message through membership and the handler mappings.
    /// </summary>
    public sealed class SnmpApplicationFactory
    {
        private readonly ObjectStore _store;
        private readonly IMembershipProvider _membershipProvider;
        private readonly MessageHandlerFactory _factory;

        public SnmpApplicationFactory(ObjectStore store, IMembershipProvider membershipProvider, MessageHandlerFactory factory)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
            _membershipProvider = membershipProvider ?? throw new ArgumentNullException(nameof(membershipProvider));
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        /// <summary>
        /// Hands the message to its handler; returns the reply to send to sender, or null.
        /// </summary>
        public ISnmpMessage Process(ISnmpMessage message, IPEndPoint sender)
        {
            if (!_membershipProvider.AuthenticateRequest(message))
                return null;

            return _factory.GetHandler(message)?.Handle(message, sender, _store);
        }
    }
}
