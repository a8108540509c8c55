// Plain in-process stand-in for the OPC UA stack: the node ids of the standard variable types.
namespace Opc.Ua
{
    public static class VariableTypeIds
    {
        public static readonly NodeId BaseDataVariableType = new NodeId(63);
        public static readonly NodeId PropertyType = new NodeId(68);
    }
}
