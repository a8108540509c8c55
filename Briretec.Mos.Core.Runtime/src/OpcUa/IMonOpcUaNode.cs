/*
 * Contract for OPC UA nodes that expose a runtime object and a text identifier.
 */
namespace Briretec.Mos.Core.Runtime.OpcUa
{
    public interface IMonOpcUaNode
    {
        object UnknownRuntimeObject { get; }
        string TextId { get; }
    }
}
