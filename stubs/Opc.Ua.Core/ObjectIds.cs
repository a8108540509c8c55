// Plain in-process stand-in for the OPC UA stack: the node ids of standard objects the address space
// uses.
namespace Opc.Ua
{
    public static class ObjectIds
    {
        public static readonly NodeId RootFolder = new NodeId(84);
        public static readonly NodeId ObjectsFolder = new NodeId(85);
        public static readonly NodeId TypesFolder = new NodeId(86);
        public static readonly NodeId ViewsFolder = new NodeId(87);
        public static readonly NodeId Server = new NodeId(2253);
    }
}
