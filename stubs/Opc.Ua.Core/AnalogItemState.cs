// Plain in-process stand-in for the OPC UA stack: an analog data item (a variable node class the node manager tells apart).
namespace Opc.Ua
{
    public class AnalogItemState : DataItemState
    {
        public AnalogItemState(NodeState parent) : base(parent)
        {
        }
    }
}
