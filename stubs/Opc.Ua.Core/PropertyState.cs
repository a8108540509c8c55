// Plain in-process stand-in for the OPC UA stack: a property variable node.
namespace Opc.Ua
{
    public class PropertyState : BaseVariableState
    {
        public PropertyState(NodeState parent) : base(parent)
        {
            TypeDefinitionId = VariableTypeIds.PropertyType;
            ReferenceTypeId = ReferenceTypeIds.HasProperty;
        }
    }
}
