// Plain in-process stand-in for the OPC UA stack: an image data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class ImageItemState : ArrayItemState
    {
        public ImageItemState(NodeState parent) : base(parent)
        {
        }
    }
}
