// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using Lextm.SharpSnmpLib;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Message layout of SNMP v1 and v2c: SEQUENCE { version, community, PDU }.
    /// </summary>
    public abstract class CommunityMessage : ISnmpMessage
    {
        private readonly OctetString _community;
        private readonly ISnmpPdu _pdu;

        protected CommunityMessage(VersionCode version, OctetString community, ISnmpPdu pdu)
        {
            if (version == VersionCode.V3)
                throw new ArgumentException("Only SNMP v1 and v2c are supported.", nameof(version));

            Version = version;
            _community = community ?? throw new ArgumentNullException(nameof(community));
            _pdu = pdu ?? throw new ArgumentNullException(nameof(pdu));
        }

        public VersionCode Version { get; }

        public OctetString Community() => _community;

        public ISnmpPdu Pdu() => _pdu;

        public byte[] ToBytes()
        {
            return Ber.Tlv((int)SnmpType.Sequence, Ber.Concat(new[]
            {
                new Integer32((int)Version).ToBytes(), _community.ToBytes(), _pdu.ToBytes()
            }));
        }

        public override string ToString() => $"{GetType().Name}: version {Version}, community {_community}, {_pdu.Variables.Count} variables";
    }
}
