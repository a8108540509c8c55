// Plain in-process stand-in for the OPC UA stack: a property variable node with a typed value.
namespace Opc.Ua
{
    public class PropertyState<T> : PropertyState
    {
        public PropertyState(NodeState parent) : base(parent)
        {
        }

        public new T Value
        {
            get => base.Value is T value ? value : default;
            set => base.Value = value;
        }
    }
}
