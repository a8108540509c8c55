// Plain in-process stand-in for the OPC UA stack: an XY-array data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class XYArrayItemState : ArrayItemState
    {
        public XYArrayItemState(NodeState parent) : base(parent)
        {
        }
    }
}
