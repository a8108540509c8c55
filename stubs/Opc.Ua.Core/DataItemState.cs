// Plain in-process stand-in for the OPC UA stack: a data item variable (data access) (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class DataItemState : BaseDataVariableState
    {
        public DataItemState(NodeState parent) : base(parent)
        {
        }
    }
}
