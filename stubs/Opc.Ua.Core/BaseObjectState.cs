// Plain in-process stand-in for the OPC UA stack: an object node.
namespace Opc.Ua
{
    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent) : base(NodeClass.Object, parent)
        {
            TypeDefinitionId = ObjectTypeIds.BaseObjectType;
        }

        public byte EventNotifier { get; set; }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            if (attributeId == Attributes.EventNotifier)
            {
                value = EventNotifier;
                return ServiceResult.Good;
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }
    }
}
