// Plain in-process stand-in for the OPC UA stack: a list of BrowsePath values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class BrowsePathCollection : List<BrowsePath>
    {
        public BrowsePathCollection()
        {
        }

        public BrowsePathCollection(int capacity) : base(capacity)
        {
        }

        public BrowsePathCollection(IEnumerable<BrowsePath> collection) : base(collection)
        {
        }
    }
}
