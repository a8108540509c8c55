// Plain in-process stand-in for the OPC UA stack: one node to read history of, with its continuation point.
namespace Opc.Ua
{
    public class HistoryReadValueId
    {
        public NodeId NodeId { get; set; }

        public string IndexRange { get; set; }

        public QualifiedName DataEncoding { get; set; }

        public byte[] ContinuationPoint { get; set; }

        internal bool Processed { get; set; }
    }
}
