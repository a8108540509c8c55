// Plain in-process stand-in for the OPC UA server library: the node a node manager found for a node
// id in a request, with the request index and the node's monitored-node entry.
namespace Opc.Ua.Server
{
    public class NodeHandle
    {
        public NodeState Node { get; set; }

        /// <summary>The position of the node in the request.</summary>
        public int Index { get; set; }

        public MonitoredNode2 MonitoredNode { get; set; }
    }
}
