// Plain in-process stand-in for the OPC UA stack: a list of DataValue values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class DataValueCollection : List<DataValue>
    {
        public DataValueCollection()
        {
        }

        public DataValueCollection(int capacity) : base(capacity)
        {
        }

        public DataValueCollection(IEnumerable<DataValue> collection) : base(collection)
        {
        }
    }
}
