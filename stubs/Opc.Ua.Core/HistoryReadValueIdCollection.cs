// Plain in-process stand-in for the OPC UA stack: a list of HistoryReadValueId values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class HistoryReadValueIdCollection : List<HistoryReadValueId>
    {
        public HistoryReadValueIdCollection()
        {
        }

        public HistoryReadValueIdCollection(int capacity) : base(capacity)
        {
        }

        public HistoryReadValueIdCollection(IEnumerable<HistoryReadValueId> collection) : base(collection)
        {
        }
    }
}
