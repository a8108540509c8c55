// Plain in-process stand-in for the OPC UA stack: a list of BrowsePathTarget values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class BrowsePathTargetCollection : List<BrowsePathTarget>
    {
        public BrowsePathTargetCollection()
        {
        }

        public BrowsePathTargetCollection(int capacity) : base(capacity)
        {
        }

        public BrowsePathTargetCollection(IEnumerable<BrowsePathTarget> collection) : base(collection)
        {
        }
    }
}
