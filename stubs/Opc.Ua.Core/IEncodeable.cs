// Plain in-process stand-in for the OPC UA stack: marks the structures that travel inside an
// ExtensionObject (history data, notifications, filters). In-process nothing is encoded.
namespace Opc.Ua
{
    public interface IEncodeable
    {
    }
}
