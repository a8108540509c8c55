// Plain in-process stand-in for the OPC UA stack: the handler a variable calls to read or write its value.
using System;

namespace Opc.Ua
{
    public delegate ServiceResult NodeValueEventHandler(
        ISystemContext context,
        NodeState node,
        NumericRange indexRange,
        QualifiedName dataEncoding,
        ref object value,
        ref StatusCode statusCode,
        ref DateTime timestamp);
}
