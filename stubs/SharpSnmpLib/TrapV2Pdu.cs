// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// SNMPv2-Trap-PDU. Its bindings start with sysUpTime.0 and snmpTrapOID.0; as in the library,
    /// the trap's OID is Enterprise and Variables holds the bindings that follow.
    /// </summary>
    public sealed class TrapV2Pdu : PduBase
    {
        private readonly Variable[] _header;

        internal TrapV2Pdu(byte[] content)
            : base(content)
        {
            if (Variables.Count < 2 || !(Variables[1].Data is ObjectIdentifier enterprise))
                throw new SnmpException("Malformed SNMPv2-Trap-PDU.");

            Enterprise = enterprise;
            _header = new[] { Variables[0], Variables[1] };
            Variables.RemoveAt(0);
            Variables.RemoveAt(0);
        }

        public override SnmpType TypeCode => SnmpType.TrapV2Pdu;

        public ObjectIdentifier Enterprise { get; }

        protected override IEnumerable<Variable> Bindings => _header.Concat(Variables);
    }
}
