// Plain in-process stand-in for the OPC UA stack: an n-dimension array data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class NDimensionArrayItemState : ArrayItemState
    {
        public NDimensionArrayItemState(NodeState parent) : base(parent)
        {
        }
    }
}
