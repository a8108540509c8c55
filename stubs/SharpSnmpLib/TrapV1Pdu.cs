// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// The SNMPv1 Trap-PDU: enterprise, agent address, generic and specific trap, time stamp and
    /// variable bindings.
    /// </summary>
    public sealed class TrapV1Pdu : ISnmpPdu
    {
        internal TrapV1Pdu(byte[] content)
        {
            var items = DataFactory.ReadAll(content);
            if (items.Count != 6 || !(items[0] is ObjectIdentifier enterprise) || !(items[1] is IP agent) ||
                !(items[2] is Integer32 generic) || !(items[3] is Integer32 specific) ||
                !(items[4] is TimeTicks time) || !(items[5] is Sequence bindings))
                throw new SnmpException("Malformed Trap-PDU.");

            Enterprise = enterprise;
            AgentAddress = agent;
            Generic = generic;
            Specific = specific;
            TimeStamp = time;
            Variables = PduBase.ReadVariables(bindings);
        }

        public SnmpType TypeCode => SnmpType.TrapV1Pdu;

        public ObjectIdentifier Enterprise { get; }

        public IP AgentAddress { get; }

        public Integer32 Generic { get; }

        public Integer32 Specific { get; }

        public TimeTicks TimeStamp { get; }

        /// <summary>
        /// A v1 trap has no request id; 0 is returned.
        /// </summary>
        public Integer32 RequestId => new Integer32(0);

        public Integer32 ErrorStatus => new Integer32(0);

        public Integer32 ErrorIndex => new Integer32(0);

        public IList<Variable> Variables { get; }

        public byte[] ToBytes()
        {
            return Ber.Tlv((int)TypeCode, Ber.Concat(new[]
            {
                Enterprise.ToBytes(), AgentAddress.ToBytes(), Generic.ToBytes(), Specific.ToBytes(),
                TimeStamp.ToBytes(), PduBase.WriteVariables(Variables)
            }));
        }
    }
}
