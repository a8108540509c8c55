// Plain in-process stand-in for the OPC UA stack: what changed in a node state since its change masks
// were last cleared.
using System;

namespace Opc.Ua
{
    [Flags]
    internal enum NodeStateChangeMasks
    {
        None = 0,
        Children = 1,
        References = 2,
        NonValue = 4,
        Value = 8,
        Deleted = 16
    }
}
