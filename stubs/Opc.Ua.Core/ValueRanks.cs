// Plain in-process stand-in for the OPC UA stack: the value ranks of a variable.
namespace Opc.Ua
{
    public static class ValueRanks
    {
        public const int Scalar = -1;
        public const int OneDimension = 1;
    }
}
