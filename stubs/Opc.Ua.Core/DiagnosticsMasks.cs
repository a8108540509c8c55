// Plain in-process stand-in for the OPC UA stack: which diagnostics a request asks for (the stand-in
// returns none).
using System;

namespace Opc.Ua
{
    [Flags]
    public enum DiagnosticsMasks
    {
        None = 0
    }
}
