// Plain in-process stand-in for the OPC UA stack: an array data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class ArrayItemState : DataItemState
    {
        public ArrayItemState(NodeState parent) : base(parent)
        {
        }
    }
}
