// Plain in-process stand-in for the OPC UA stack: a multi-state discrete data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class MultiStateDiscreteState : DiscreteItemState
    {
        public MultiStateDiscreteState(NodeState parent) : base(parent)
        {
        }
    }
}
