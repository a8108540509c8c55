// Plain in-process stand-in for the OPC UA stack: a list of BrowsePathResult values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class BrowsePathResultCollection : List<BrowsePathResult>
    {
        public BrowsePathResultCollection()
        {
        }

        public BrowsePathResultCollection(int capacity) : base(capacity)
        {
        }

        public BrowsePathResultCollection(IEnumerable<BrowsePathResult> collection) : base(collection)
        {
        }
    }
}
