// Plain in-process stand-in for the OPC UA stack: diagnostics of an operation (the stand-in returns none).
namespace Opc.Ua
{
    public class DiagnosticInfo
    {
    }
}
