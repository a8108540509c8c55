// Plain in-process stand-in for the OPC UA stack: a data variable node.
namespace Opc.Ua
{
    public class BaseDataVariableState : BaseVariableState
    {
        public BaseDataVariableState(NodeState parent) : base(parent)
        {
            TypeDefinitionId = VariableTypeIds.BaseDataVariableType;
        }
    }
}
