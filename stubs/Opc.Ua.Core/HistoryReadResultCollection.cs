// Plain in-process stand-in for the OPC UA stack: a list of HistoryReadResult values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class HistoryReadResultCollection : List<HistoryReadResult>
    {
        public HistoryReadResultCollection()
        {
        }

        public HistoryReadResultCollection(int capacity) : base(capacity)
        {
        }

        public HistoryReadResultCollection(IEnumerable<HistoryReadResult> collection) : base(collection)
        {
        }
    }
}
