// Plain in-process stand-in for the OPC UA stack: one reference returned by a browse, with the target's attributes.
namespace Opc.Ua
{
    public class ReferenceDescription
    {
        public NodeId ReferenceTypeId { get; set; }

        public bool IsForward { get; set; }

        public ExpandedNodeId NodeId { get; set; }

        public QualifiedName BrowseName { get; set; }

        public LocalizedText DisplayName { get; set; }

        public NodeClass NodeClass { get; set; }

        public ExpandedNodeId TypeDefinition { get; set; }

        public override string ToString() => DisplayName?.Text ?? BrowseName?.Name ?? NodeId?.ToString();
    }
}
