// Plain in-process stand-in for the OPC UA stack: the directions of a browse.
namespace Opc.Ua
{
    public enum BrowseDirection
    {
        Forward = 0,
        Inverse = 1,
        Both = 2
    }
}
