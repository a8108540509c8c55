// Plain in-process stand-in for the OPC UA stack: one attribute value of one node to write.
namespace Opc.Ua
{
    public class WriteValue
    {
        public NodeId NodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;

        public string IndexRange { get; set; }

        public DataValue Value { get; set; } = new DataValue();

        internal bool Processed { get; set; }
    }
}
