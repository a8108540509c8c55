// Plain in-process stand-in for the OPC UA stack: one attribute of one node to read or monitor.
namespace Opc.Ua
{
    public class ReadValueId
    {
        public NodeId NodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;

        public string IndexRange { get; set; }

        public QualifiedName DataEncoding { get; set; }

        internal bool Processed { get; set; }
    }
}
