// Plain in-process stand-in for the OPC UA stack: the node ids of the standard reference types.
namespace Opc.Ua
{
    public static class ReferenceTypeIds
    {
        public static readonly NodeId References = new NodeId(31);
        public static readonly NodeId HierarchicalReferences = new NodeId(33);
        public static readonly NodeId Organizes = new NodeId(35);
        public static readonly NodeId HasTypeDefinition = new NodeId(40);
        public static readonly NodeId HasProperty = new NodeId(46);
        public static readonly NodeId HasComponent = new NodeId(47);
    }
}
