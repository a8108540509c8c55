// Plain in-process stand-in for the OPC UA stack: a two-state discrete data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class TwoStateDiscreteState : DiscreteItemState
    {
        public TwoStateDiscreteState(NodeState parent) : base(parent)
        {
        }
    }
}
