// Plain in-process stand-in for the OPC UA stack: a cube data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class CubeItemState : ArrayItemState
    {
        public CubeItemState(NodeState parent) : base(parent)
        {
        }
    }
}
