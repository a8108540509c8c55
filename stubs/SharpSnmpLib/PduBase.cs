// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// The PDU layout shared by get, get-next, get-bulk, set, response, inform, v2 trap and report:
    /// request-id, error-status, error-index, then a SEQUENCE of variable bindings.
    /// </summary>
    public abstract class PduBase : ISnmpPdu
    {
        protected PduBase(int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
        {
            RequestId = new Integer32(requestId);
            ErrorStatus = new Integer32(errorStatus);
            ErrorIndex = new Integer32(errorIndex);
            Variables = variables?.ToList() ?? throw new ArgumentNullException(nameof(variables));
        }

        protected PduBase(byte[] content)
        {
            var items = DataFactory.ReadAll(content);
            if (items.Count != 4 || !(items[0] is Integer32 id) || !(items[1] is Integer32 status) ||
                !(items[2] is Integer32 index) || !(items[3] is Sequence bindings))
                throw new SnmpException("Malformed PDU.");

            RequestId = id;
            ErrorStatus = status;
            ErrorIndex = index;
            Variables = ReadVariables(bindings);
        }

        public abstract SnmpType TypeCode { get; }

        public Integer32 RequestId { get; }

        public Integer32 ErrorStatus { get; }

        public Integer32 ErrorIndex { get; }

        public IList<Variable> Variables { get; }

        public byte[] ToBytes()
        {
            return Ber.Tlv((int)TypeCode, Ber.Concat(new[]
            {
                RequestId.ToBytes(), ErrorStatus.ToBytes(), ErrorIndex.ToBytes(), WriteVariables(Bindings)
            }));
        }

        /// <summary>
        /// The bindings the PDU carries on the wire: its Variables, unless a PDU keeps some apart.
        /// </summary>
        protected virtual IEnumerable<Variable> Bindings => Variables;

        internal static IList<Variable> ReadVariables(Sequence bindings)
        {
            var variables = new List<Variable>();
            for (var i = 0; i < bindings.Length; i++)
            {
                if (!(bindings[i] is Sequence pair) || pair.Length != 2 || !(pair[0] is ObjectIdentifier oid))
                    throw new SnmpException("Malformed variable binding.");
                variables.Add(new Variable(oid, pair[1]));
            }

            return variables;
        }

        internal static byte[] WriteVariables(IEnumerable<Variable> variables)
        {
            return Ber.Tlv((int)SnmpType.Sequence, Ber.Concat(variables.Select(v => v.ToBytes())));
        }
    }
}
