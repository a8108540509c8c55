// Plain in-process stand-in for the OPC UA stack: a folder object that organizes other nodes.
namespace Opc.Ua
{
    public class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent) : base(parent)
        {
            TypeDefinitionId = ObjectTypeIds.FolderType;
        }
    }
}
