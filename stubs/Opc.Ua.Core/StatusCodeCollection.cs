// Plain in-process stand-in for the OPC UA stack: a list of StatusCode values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class StatusCodeCollection : List<StatusCode>
    {
        public StatusCodeCollection()
        {
        }

        public StatusCodeCollection(int capacity) : base(capacity)
        {
        }

        public StatusCodeCollection(IEnumerable<StatusCode> collection) : base(collection)
        {
        }
    }
}
