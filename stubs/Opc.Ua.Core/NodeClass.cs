// Plain in-process stand-in for the OPC UA stack: the node classes (OPC UA mask values).
using System;

namespace Opc.Ua
{
    [Flags]
    public enum NodeClass
    {
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128
    }
}
