// Plain in-process stand-in for the OPC UA stack: a list of NodeId values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class NodeIdCollection : List<NodeId>
    {
        public NodeIdCollection()
        {
        }

        public NodeIdCollection(int capacity) : base(capacity)
        {
        }

        public NodeIdCollection(IEnumerable<NodeId> collection) : base(collection)
        {
        }
    }
}
