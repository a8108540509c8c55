// Plain in-process stand-in for the OPC UA stack: the kinds of node identifier.
namespace Opc.Ua
{
    public enum IdType
    {
        Numeric = 0,
        String = 1,
        Guid = 2,
        Opaque = 3
    }
}
