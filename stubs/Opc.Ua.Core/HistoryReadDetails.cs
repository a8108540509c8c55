// Plain in-process stand-in for the OPC UA stack: what a history read asks for (subclassed by the kinds of read).
namespace Opc.Ua
{
    public class HistoryReadDetails : IEncodeable
    {

    }
}
