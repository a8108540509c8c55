// Plain in-process stand-in for the OPC UA stack: the deadband kinds of a data change filter.
namespace Opc.Ua
{
    public enum DeadbandType
    {
        None = 0,
        Absolute = 1,
        Percent = 2
    }
}
