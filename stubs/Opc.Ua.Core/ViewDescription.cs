// Plain in-process stand-in for the OPC UA stack: the view a browse is limited to (in-process: the whole address space).
namespace Opc.Ua
{
    public class ViewDescription
    {
    }
}
