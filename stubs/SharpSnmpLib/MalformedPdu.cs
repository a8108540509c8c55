// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// A PDU of an unknown type, kept as its raw contents.
    /// </summary>
    public sealed class MalformedPdu : ISnmpPdu
    {
        private readonly int _tag;
        private readonly byte[] _content;

        internal MalformedPdu(int tag, byte[] content)
        {
            _tag = tag;
            _content = content;
        }

        public SnmpType TypeCode => SnmpType.Unknown;

        public Integer32 RequestId => new Integer32(0);

        public Integer32 ErrorStatus => new Integer32(0);

        public Integer32 ErrorIndex => new Integer32(0);

        public IList<Variable> Variables => new List<Variable>();

        public byte[] ToBytes() => Ber.Tlv(_tag, _content);
    }
}
