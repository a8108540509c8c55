// Plain in-process stand-in for the OPC UA stack: the node ids of the standard object types.
namespace Opc.Ua
{
    public static class ObjectTypeIds
    {
        public static readonly NodeId BaseObjectType = new NodeId(58);
        public static readonly NodeId FolderType = new NodeId(61);
        public static readonly NodeId ServerType = new NodeId(2004);
    }
}
