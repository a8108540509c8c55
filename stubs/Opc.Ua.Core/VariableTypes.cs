// Plain in-process stand-in for the OPC UA stack: the numeric ids of the standard variable types.
namespace Opc.Ua
{
    public static class VariableTypes
    {
        public const uint BaseVariableType = 62;
    }
}
