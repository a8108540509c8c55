// Plain in-process stand-in for the OPC UA stack: the attribute ids and which node classes carry them.
namespace Opc.Ua
{
    public static class Attributes
    {
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Description = 5;
        public const uint WriteMask = 6;
        public const uint UserWriteMask = 7;
        public const uint EventNotifier = 12;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
        public const uint ArrayDimensions = 16;
        public const uint AccessLevel = 17;
        public const uint UserAccessLevel = 18;
        public const uint MinimumSamplingInterval = 19;
        public const uint Historizing = 20;
        public const uint Executable = 21;
        public const uint UserExecutable = 22;

        /// <summary>True when nodes of the class carry the attribute.</summary>
        public static bool IsValid(Opc.Ua.NodeClass nodeClass, uint attributeId)
        {
            switch (attributeId)
            {
                case NodeId:
                case NodeClass:
                case BrowseName:
                case DisplayName:
                case Description:
                case WriteMask:
                case UserWriteMask:
                    return true;
                case EventNotifier:
                    return nodeClass == Opc.Ua.NodeClass.Object || nodeClass == Opc.Ua.NodeClass.View;
                case Value:
                case DataType:
                case ValueRank:
                case ArrayDimensions:
                    return nodeClass == Opc.Ua.NodeClass.Variable || nodeClass == Opc.Ua.NodeClass.VariableType;
                case AccessLevel:
                case UserAccessLevel:
                case MinimumSamplingInterval:
                case Historizing:
                    return nodeClass == Opc.Ua.NodeClass.Variable;
                case Executable:
                case UserExecutable:
                    return nodeClass == Opc.Ua.NodeClass.Method;
                default:
                    return false;
            }
        }
    }
}
