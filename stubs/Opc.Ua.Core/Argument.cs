// Plain in-process stand-in for the OPC UA stack: the description of a method argument.
namespace Opc.Ua
{
    public class Argument
    {
        public string Name { get; set; }

        public NodeId DataType { get; set; }

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public uint[] ArrayDimensions { get; set; }

        public LocalizedText Description { get; set; }
    }
}
