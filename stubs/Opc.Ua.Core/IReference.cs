// Plain in-process stand-in for the OPC UA stack: a reference from a node to a target node.
namespace Opc.Ua
{
    public interface IReference
    {
        NodeId ReferenceTypeId { get; }

        bool IsInverse { get; }

        ExpandedNodeId TargetId { get; }
    }
}
