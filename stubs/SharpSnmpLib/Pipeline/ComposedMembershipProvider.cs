// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Linq;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Lets a message through when one of its providers does; with no providers nothing is checked
    /// and every message passes.
    /// </summary>
    public sealed class ComposedMembershipProvider : IMembershipProvider
    {
        private readonly IMembershipProvider[] _providers;

        public ComposedMembershipProvider(IMembershipProvider[] providers)
        {
            _providers = providers ?? throw new ArgumentNullException(nameof(providers));
        }

        public bool AuthenticateRequest(ISnmpMessage message)
        {
            return _providers.Length == 0 || _providers.Any(x => x.AuthenticateRequest(message));
        }
    }
}
