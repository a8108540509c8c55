// Plain in-process stand-in for the OPC UA stack: a list of WriteValue values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class WriteValueCollection : List<WriteValue>
    {
        public WriteValueCollection()
        {
        }

        public WriteValueCollection(int capacity) : base(capacity)
        {
        }

        public WriteValueCollection(IEnumerable<WriteValue> collection) : base(collection)
        {
        }
    }
}
