// Plain in-process stand-in for the OPC UA stack: a Y-array data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class YArrayItemState : ArrayItemState
    {
        public YArrayItemState(NodeState parent) : base(parent)
        {
        }
    }
}
