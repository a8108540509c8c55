// Plain in-process stand-in for the OPC UA stack: the engineering units range of a value; no node here
// carries one, so filter validation hands back none.
namespace Opc.Ua
{
    public class Range
    {
    }
}
