// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// SEQUENCE of SNMP data.
    /// </summary>
    public sealed class Sequence : ISnmpData
    {
        private readonly List<ISnmpData> _items;

        public Sequence(IEnumerable<ISnmpData> items)
        {
            _items = items.ToList();
        }

        public int Length => _items.Count;

        public ISnmpData this[int index] => _items[index];

        public SnmpType TypeCode => SnmpType.Sequence;

        public byte[] ToBytes() => Ber.Tlv((int)TypeCode, Ber.Concat(_items.Select(x => x.ToBytes())));
    }
}
