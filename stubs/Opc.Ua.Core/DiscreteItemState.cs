// Plain in-process stand-in for the OPC UA stack: a discrete data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class DiscreteItemState : DataItemState
    {
        public DiscreteItemState(NodeState parent) : base(parent)
        {
        }
    }
}
