// Plain in-process stand-in for the OPC UA stack: a node reached by a browse path.
namespace Opc.Ua
{
    public class BrowsePathTarget
    {
        public ExpandedNodeId TargetId { get; set; }

        public uint RemainingPathIndex { get; set; } = uint.MaxValue;
    }
}
