// Plain in-process stand-in for the OPC UA stack: a list of RelativePathElement values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class RelativePathElementCollection : List<RelativePathElement>
    {
        public RelativePathElementCollection()
        {
        }

        public RelativePathElementCollection(int capacity) : base(capacity)
        {
        }

        public RelativePathElementCollection(IEnumerable<RelativePathElement> collection) : base(collection)
        {
        }
    }
}
